/*
 * Respawn timer that gives every player the same five-second countdown.
 */
using UnityEngine;

public class PlayerRespawner : MonoBehaviour, IPlayerRespawner
{
    public const float kDefaultRespawnCountDownTime = 5f;

    public float GetPlayerRespawnTime(int playerUid)
    {
       return kDefaultRespawnCountDownTime;
    }
}
