using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// This class is an implementation of the VideoBackgroundAbstractBehaviour class.
    /// A prefab of this component is added to the ARCamera when using the Vuforia SDK.
    /// The component must be manually added to the ARCamera when using Unity's WebCamTexture API.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class VideoBackgroundBehaviour : VideoBackgroundAbstractBehaviour
    {

    }
}
