// Stand-in for the AR SDK's remaining behaviours that the glue in src/Vuforia derives from or switches:
// the video background and its manager (no camera image is drawn here), virtual buttons, the webcam
// source, words (trackables of text), and the wireframe that outlines a target. They hold no state
// beyond being enabled; a word reports like any other trackable.
namespace Vuforia
{
    public abstract class VideoBackgroundAbstractBehaviour : UnityEngine.MonoBehaviour { }
    public abstract class VideoBackgroundManagerAbstractBehaviour : UnityEngine.MonoBehaviour { }
    public abstract class VirtualButtonAbstractBehaviour : UnityEngine.MonoBehaviour { }
    public abstract class WebCamAbstractBehaviour : UnityEngine.MonoBehaviour { }
    public abstract class WordAbstractBehaviour : TrackableBehaviour { }
    public class WireframeBehaviour : UnityEngine.MonoBehaviour { }
}
