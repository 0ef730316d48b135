// Stand-in for the Unity engine's ParticleSystem.startColor (the tower's smoke and fire fade in with its HP):
// the colour new particles start with, kept as state.
namespace UnityEngine
{
    public partial class ParticleSystem
    {
        public Color startColor = Color.white;
    }
}
