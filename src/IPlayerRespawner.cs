/// <summary>
/// Supplies the respawn time for the player with the given uid.
/// </summary>
public interface IPlayerRespawner
{
    float GetPlayerRespawnTime(int playerUid);
}
