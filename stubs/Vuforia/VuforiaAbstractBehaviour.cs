// Stand-in for the AR SDK's camera behaviour (VuforiaAbstractBehaviour) and its platform players. It models
// a device's start: the camera and tracker come up a moment (kCameraStartTime) after the scene has loaded,
// well after the scene's objects and the local hero have spawned; then the started callbacks are called (a
// callback registered later is called at once), and from then on each camera frame lets the scene's
// trackables see the card.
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

        const float kCameraStartTime = 1f;

        void Start() { Invoke("CameraStarted", kCameraStartTime); }

        void CameraStarted()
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
