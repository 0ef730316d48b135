/*
 * Chooses a platform-specific Unity player implementation before the base Vuforia startup runs,
 * and exposes the scene's VuforiaBehaviour through a lazily cached static Instance.
 */
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// This class is an implementation of the VuforiaAbstractBehaviour class.
    /// </summary>
    public class VuforiaBehaviour : VuforiaAbstractBehaviour
    {
        public VuforiaBehaviour()
        {            
        }

        //initialize the unity player interface corresponding to the current platform
        protected override void Awake()
        {
            // The null player is the fallback for any platform that is neither Android, iOS nor
            // editor play mode.
            IUnityPlayer player = new NullUnityPlayer();
            
            if (Application.platform == RuntimePlatform.Android)
            {
                player = new AndroidUnityPlayer();
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                player = new IOSUnityPlayer();
            }
            else if (VuforiaRuntimeUtilities.IsPlayMode())
            {
                player = new PlayModeUnityPlayer();
            }
            // The player implementation and the factory starter component are both in place before
            // base.Awake is called; moving them after that call changes what the base Awake sees.
            SetUnityPlayerImplementation(player);
            gameObject.AddComponent<ComponentFactoryStarterBehaviour>();
            
            base.Awake();
        }

        static VuforiaBehaviour mVuforiaBehaviour = null;

        /// <summary>
        /// This method returns the VuforiaBehaviour.
        /// </summary>
        public static VuforiaBehaviour Instance
        {
            get
            {
                // Searches the scene only while nothing is cached or the cached object was
                // destroyed.
                if (mVuforiaBehaviour == null)
                {
                    mVuforiaBehaviour = FindObjectOfType<VuforiaBehaviour>();
                }
                return mVuforiaBehaviour;
            }
        }
    }
}
