/*
 * Reads the tower defense settings from one CSV file when the lazily created singleton is first
 * accessed: five rows of unit stats, a monster group count followed by one row per group, and a
 * row of respawn times. MonsterGroupInfo holds a group's monster types and counts plus the delay
 * before the next group. A parse failure is logged and keeps the fields set so far, leaving later
 * arrays null or partly filled. Getters index the arrays directly, and GetPlayerRespawnTime turns
 * the base and step into a linear schedule.
 */
using UnityEngine;
using System;

namespace SoltaRen {
	public class MonsterGroupInfo {
		public MonsterSpawnInfo[] spawnInfos;
		public int nextGroupTimeInSeconds;

		public void PrintLog() {
			Debug.Log ("Monster group: " + spawnInfos.Length + " types of monsters");
			for (int i = 0; i < spawnInfos.Length; i++) {
				Debug.Log ("Type: " + spawnInfos[i].monsterType + "; count: " + spawnInfos[i].monsterCount);
			}
			Debug.Log ("Next group time: " + nextGroupTimeInSeconds + " seconds");
		}
	}

	public class TowerDefenseConfig {

		private static TowerDefenseConfig instance;

		public static TowerDefenseConfig Instance {
			get { return instance ?? (instance = new TowerDefenseConfig());}
		}

		private TDProperties[] tdProperties;
		private MonsterGroupInfo[] monsterGroupInfos;

		private int basePlayerRespawnTime;
		private int stepPlayerRespawnTime;
	
		private TowerDefenseConfig() {
			LoadData ();
		}

		public void LoadData()
		{
			try {
				CsvData data = new CsvData("Configs/TowerDefense");
				tdProperties = new TDProperties[5];
				// Row 0 is skipped, so stats occupy rows 1 to 5; row 6 is then skipped and row 7
				// holds the group count in column 0.
				int row = 1;
				tdProperties[0] = LoadTDProperties (data, row++);
				tdProperties[1] = LoadTDProperties (data, row++);
				tdProperties[2] = LoadTDProperties (data, row++);
				tdProperties[3] = LoadTDProperties (data, row++);
				tdProperties[4] = LoadTDProperties (data, row++);
				row++;
				int monsterGroupCount = int.Parse (data.GetDataByIndex(row++, 0));
				monsterGroupInfos = new MonsterGroupInfo[monsterGroupCount];
				for (int i = 0; i < monsterGroupCount; i++) {
					monsterGroupInfos[i] = LoadMonsterGroupInfo (data, row++);
				}
				// With 3 groups in rows 8 to 10, row becomes 11 and then 13, whose columns 1 and 2
				// hold the base and step times.
				row += 2;
				basePlayerRespawnTime = int.Parse (data.GetDataByIndex(row, 1));
				stepPlayerRespawnTime = int.Parse (data.GetDataByIndex(row, 2));
			} catch (Exception e) {
				Debug.LogError (e);
				Debug.LogError ("Failed to read the config file TowerDefense!");
			}
		}

		// Helper functions
		private TDProperties LoadTDProperties(CsvData config, int row) {
			// Columns 0 and 1 are skipped; blank interest range or move speed cells keep their
			// default of zero.
			int col = 2;
			TDProperties properties = new TDProperties ();
			properties.maxHP = float.Parse (config.GetDataByIndex (row, col++));
			properties.maxHPIncrement = float.Parse (config.GetDataByIndex (row, col++));
			properties.attackPower = float.Parse (config.GetDataByIndex (row, col++));
			properties.attackIncrement = float.Parse (config.GetDataByIndex (row, col++));
			properties.attackSpeed = float.Parse (config.GetDataByIndex (row, col++));
			properties.attackRange = float.Parse (config.GetDataByIndex (row, col++));
			string interestRange = config.GetDataByIndex (row, col++);
			if (!string.IsNullOrEmpty (interestRange)) {
				properties.interestRange = float.Parse (interestRange);
			}
			string moveSpeed = config.GetDataByIndex (row, col++);
			if (!string.IsNullOrEmpty (moveSpeed)) {
				properties.moveSpeed = float.Parse (moveSpeed);
			}
			return properties;
		}

		private MonsterGroupInfo LoadMonsterGroupInfo(CsvData config, int row) {
			int col = 1;
			// Types and counts are parallel '&'-separated lists, so "1&3" with "5&2" gives 5
			// monsters of type 1 and 2 of type 3; lists of different lengths make this group null.
			string[] typeStrings = config.GetDataByIndex (row, col++).Split (new char[]{'&'});
			string[] countStrings = config.GetDataByIndex (row, col++).Split (new char[]{'&'});
			int length = typeStrings.Length;
			if (length != countStrings.Length) {
				Debug.LogError ("Type and count not match in tower defense config file!");
				return null;
			}
			MonsterGroupInfo info = new MonsterGroupInfo ();
			info.spawnInfos = new MonsterSpawnInfo[length];
			for (int i = 0; i < length; i++) {
				TDType type = (TDType)int.Parse (typeStrings[i]);
				MonsterSpawnInfo spawnInfo;
				spawnInfo.monsterType = type;
				spawnInfo.monsterCount = int.Parse (countStrings[i]);
				info.spawnInfos[i] = spawnInfo;
			}
			info.nextGroupTimeInSeconds = int.Parse (config.GetDataByIndex (row, col++));
			return info;
		}

		public TDProperties GetProperties(TDType type) {
			// The enum's integer value is the index, so it must fall in 0 to 4.
			return tdProperties [(int)type];
		}

		public MonsterGroupInfo GetMonsterGroupInfo (int groupIndex) {
			return monsterGroupInfos [groupIndex];
		}

		public int GetMaxMonsterGroupCount () {
			return monsterGroupInfos.Length;
		}

		// Begins with 1
		public int GetPlayerRespawnTime (int nthRespawn) {
			// With base 10 and step 5, the first respawn takes 10 and the third takes 20.
			return basePlayerRespawnTime + (nthRespawn - 1) * stepPlayerRespawnTime;
		}
	}
}
