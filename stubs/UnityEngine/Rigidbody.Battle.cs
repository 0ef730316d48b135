// Stand-in for the engine's Rigidbody (part): Sleep, as the battle's actors call it when they stop
// or die. The stand-in's bodies move only by their velocities, so sleeping clears them.
namespace UnityEngine
{
    public partial class Rigidbody
    {
        public void Sleep()
        {
            velocity = Vector3.zero;
            angularVelocity = Vector3.zero;
        }
    }
}
