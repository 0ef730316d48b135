// Stand-in for the AR SDK's trackables (TrackableBehaviour, ITrackableEventHandler; the scene's image target
// uses TrackableBehaviour itself): there is no camera tracking, so the host's typed `card on|off` says
// whether the card is in view (SetCardInView), and every active, enabled trackable of the scene reports
// TRACKED or NOT_FOUND to its handlers while an AR camera (VuforiaAbstractBehaviour) has started.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { NOT_FOUND, UNKNOWN, UNDEFINED, DETECTED, TRACKED, EXTENDED_TRACKED }

        static bool cardInView;

        [SerializeField] string mTrackableName = "";
        Status mStatus = Status.NOT_FOUND;
        readonly List<ITrackableEventHandler> mHandlers = new List<ITrackableEventHandler>();

        public string TrackableName { get { return mTrackableName; } }

        // The card enters (true) or leaves (false) the camera view.
        public static void SetCardInView(bool inView)
        {
            cardInView = inView;
            UpdateAll();
        }

        internal static void UpdateAll()
        {
            bool started = false;
            foreach (VuforiaAbstractBehaviour vb in FindObjectsOfType<VuforiaAbstractBehaviour>()) started |= vb.HasStarted;
            if (!started) return;
            foreach (TrackableBehaviour tb in FindObjectsOfType<TrackableBehaviour>())
                if (tb.isActiveAndEnabled) tb.SetStatus(cardInView ? Status.TRACKED : Status.NOT_FOUND);
        }

        void SetStatus(Status newStatus)
        {
            if (mStatus == newStatus) return;
            Status previous = mStatus;
            mStatus = newStatus;
            foreach (ITrackableEventHandler handler in mHandlers.ToArray()) handler.OnTrackableStateChanged(previous, newStatus);
        }

        // A new handler hears the current status at once.
        public void RegisterTrackableEventHandler(ITrackableEventHandler trackableEventHandler)
        {
            mHandlers.Add(trackableEventHandler);
            trackableEventHandler.OnTrackableStateChanged(mStatus, mStatus);
        }
    }
}
