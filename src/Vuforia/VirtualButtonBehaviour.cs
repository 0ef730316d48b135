namespace Vuforia
{
    /// <summary>
    /// This class is an implementation of the VirtualButtonAbstractBehaviour class.
    /// </summary>
    public class VirtualButtonBehaviour : VirtualButtonAbstractBehaviour
    {
    }
}
