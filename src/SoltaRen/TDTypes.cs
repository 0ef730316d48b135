/*
 * Tower-defense unit kinds, and how many of one monster kind to spawn.
 */
namespace SoltaRen
{
    public enum TDType {
		Tower,		// 塔
		Monster1,
		Monster2,
		TouShiChe,
		MonsterBoss
	}

	// 怪物生成信息
	public struct MonsterSpawnInfo {
		public TDType monsterType;
		public int monsterCount;
	}
}
