/*
 * Respawn timer that locks onto the first player uid it is asked about. For that player it returns
 * the tower-defense config's time for the 1st, 2nd, 3rd respawn and so on; any other uid gets the
 * five-second default.
 */
using UnityEngine;

public class TowerDefensePlayerRespawner : MonoBehaviour, IPlayerRespawner
{
    private int nthRespawn = 0;

    private int currentPlayerUid = -1;

    public float GetPlayerRespawnTime(int playerUid)
    {
        if (currentPlayerUid == -1)
        {
            currentPlayerUid = playerUid;
            nthRespawn = 0;
        }

        if (currentPlayerUid == playerUid)
        {
            // Because of the pre-increment, the first call for this player passes 1.
            return SoltaRen.TowerDefenseConfig.Instance.GetPlayerRespawnTime(++nthRespawn);
        }

        Debug.LogWarning("Logic error may occurred");

        return PlayerRespawner.kDefaultRespawnCountDownTime;
    }
}
