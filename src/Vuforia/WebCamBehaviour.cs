namespace Vuforia
{
    /// <summary>
    /// This class is an implementation of the WebCamAbstractBehaviour class.
    /// </summary>
    public class WebCamBehaviour : WebCamAbstractBehaviour
    {
    }
}
