// Stand-in for the AR SDK's camera behaviour (VuforiaAbstractBehaviour) and its platform players: with no
// AR engine to bring up, it counts as started at its Start and calls the started callbacks then (a
// callback registered later is called at once); each frame it lets the scene's trackables see the card.
using System;

namespace Vuforia
{
    public interface IUnityPlayer { }
    public class NullUnityPlayer : IUnityPlayer { }
    public class AndroidUnityPlayer : IUnityPlayer { }
    public class IOSUnityPlayer : IUnityPlayer { }
    public class PlayModeUnityPlayer : IUnityPlayer { }

    public static class VuforiaRuntimeUtilities
    {
        // Play mode means running inside the editor.
        public static bool IsPlayMode() { return UnityEngine.Application.isEditor; }
    }

    public abstract class VuforiaAbstractBehaviour : UnityEngine.MonoBehaviour
    {
        IUnityPlayer mUnityPlayer;
        Action mStartedCallbacks;
        bool mHasStarted;

        internal bool HasStarted { get { return mHasStarted && isActiveAndEnabled; } }

        public void SetUnityPlayerImplementation(IUnityPlayer implementation) { mUnityPlayer = implementation; }

        protected virtual void Awake() { }

        void Start()
        {
            mHasStarted = true;
            if (mStartedCallbacks != null) mStartedCallbacks();
            TrackableBehaviour.UpdateAll();
        }

        void Update() { TrackableBehaviour.UpdateAll(); }

        public void RegisterVuforiaStartedCallback(Action callback)
        {
            mStartedCallbacks += callback;
            if (mHasStarted) callback();
        }

        public void UnregisterVuforiaStartedCallback(Action callback) { mStartedCallbacks -= callback; }
    }

    // Adds the SDK's components to the camera; the stand-in has none to add.
    public class ComponentFactoryStarterBehaviour : UnityEngine.MonoBehaviour { }
}
