using UnityEngine;

public interface IPlayerRespawner
{
    float GetPlayerRespawnTime(int playerUid);
}

public class PlayerRespawner : MonoBehaviour, IPlayerRespawner
{
    public const float kDefaultRespawnCountDownTime = 5f;

    public float GetPlayerRespawnTime(int playerUid)
    {
       return kDefaultRespawnCountDownTime;
    }
}
