/*
 * Lists the game modes: one-versus-one, tower defense and VR.
 */
namespace SoltaRen
{
    public enum GameMode
    {
        OneVOne,
        TowerDefense,
        VR
    }
}
