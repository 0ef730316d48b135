/*
 * Static storage that carries the chosen game mode, which defaults to OneVOne, and the last tower
 * defense settlement result between scenes; both are set and read through plain getter and setter
 * methods.
 */
namespace SoltaRen {
	
	public class TowerDefenseSettlement {
		public int passGroupCount;
		public string totalTime;
	}

	public class GlobalVars {
		private static GameMode gameMode = GameMode.OneVOne;
		public static void SetGameMode (GameMode mode) {
			gameMode = mode;
		}
		public static GameMode GetGameMode () {
			return gameMode;
		}

		private static TowerDefenseSettlement tdSettlement;
		public static void SetTowerDefenseSettlement (TowerDefenseSettlement settlement) {
			tdSettlement = settlement;
		}
		public static TowerDefenseSettlement GetTowerDefenseSettlement () {
			return tdSettlement;	
		}
	}

}
