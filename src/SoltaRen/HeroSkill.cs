/*
 * Parses one skill from a single CSV row, reading columns from 1 onward in a fixed order: name,
 * description, MP cost, cooldown, two ranges, damage, damage type, a control flag and a count of
 * buff or debuff effects. When that count is positive, an effect time follows and then four
 * columns per effect; otherwise the effect array stays null and the time is zero. PrintLog dumps
 * the parsed values.
 */
using UnityEngine;

namespace SoltaRen {
	public class HeroSkill {
		
		// Skill info
		public string name;
		public string description;

		// Cost
		public float mpCost;

		// Effect on time
		public float coolDownTime;
		
		// Effect on range
		public float range;
		public float spellRange;
		
		// Damage
		public const int kDamageTypeNone = 0;
		/// <summary>
		/// These are the values meant for damageType, which is read as a plain integer and not
		/// checked against them.
		/// </summary>
		public const int kDamageTypePhysical = 1;
		public const int kDamageTypeMagical = 2;
		public const int kDamageTypeReal = 3;

		public int damageType;
		public float damage;
		public bool hasControlEffect;
		
		// De(Buff)
		public struct DeOrBuffRawData {
			public bool isBuff;
			public int effectIndex;
			public float effectValue;
			public bool numberIsPercentage;
		};

		public DeOrBuffRawData[] dbuffRawDatas;
		public float dbuffEffectTime;
		
		public HeroSkill(CsvData data, int row) {
			// Get data
			int col = 1;
			// Skill info
			name = data.GetDataByIndex(row, col++);
			description = data.GetDataByIndex(row, col++);
			// Cost
			mpCost = float.Parse(data.GetDataByIndex(row, col++));
			// Effect on time
			coolDownTime = float.Parse(data.GetDataByIndex(row, col++));
			// Effect on range
			range = float.Parse(data.GetDataByIndex(row, col++));
			spellRange = float.Parse(data.GetDataByIndex(row, col++));
			// Damage
			damage = float.Parse(data.GetDataByIndex(row, col++));
			damageType = int.Parse(data.GetDataByIndex(row, col++));
			// Only the value 1 counts as true; 0 or any other integer gives false.
			hasControlEffect = int.Parse(data.GetDataByIndex(row, col++)) == 1;
			// De(Buff)
			int effectCount = int.Parse (data.GetDataByIndex (row, col++));
			if (effectCount > 0) {
				dbuffEffectTime = float.Parse(data.GetDataByIndex(row, col++));
				// For example, a count of 2 reads the effect time at column 11, then effect
				// columns 12 to 15 and 16 to 19.
				dbuffRawDatas = new DeOrBuffRawData[effectCount];
				string type = "b";
				for (int i = 0; i < effectCount; i++) {
					dbuffRawDatas[i] = new DeOrBuffRawData();
					// An effect is a buff only when its type column is exactly "b"; any other text
					// makes it a debuff.
					dbuffRawDatas[i].isBuff = type.Equals(data.GetDataByIndex(row, col++));
					dbuffRawDatas[i].effectIndex = int.Parse(data.GetDataByIndex(row, col++));
					dbuffRawDatas[i].effectValue = float.Parse(data.GetDataByIndex(row, col++));
					dbuffRawDatas[i].numberIsPercentage = int.Parse(data.GetDataByIndex(row, col++)) == 1;
				}
			} else {
				dbuffRawDatas = null;
				dbuffEffectTime = 0;
			}	
		}
		
		// Functions
		public void PrintLog() {
			Debug.Log ("Skill: [" + name + "] -- " + description);
			Debug.Log ("COST: " + mpCost + ", CD: " + coolDownTime + ", RNG: " + range + ", SP_RNG: " + spellRange + ", DMG: " + damage + 
				", DMG_TYPE: " + damageType + ", CTRL: " + hasControlEffect);
			if (dbuffRawDatas == null) {
				Debug.Log ("No skill buff");
			} else {
				Debug.Log ("Skill buff or debuff count:" + dbuffRawDatas.Length);
				for (int i = 0; i < dbuffRawDatas.Length; i ++) {
					DeOrBuffRawData data = dbuffRawDatas[i];
					Debug.Log ("Effect " + i + " " + (data.isBuff ? "Buff index: " : "Debuff index: ") + data.effectIndex + ", num: " + data.effectValue + 
					           ", is %: " + data.numberIsPercentage);
				}
			}
		}

	}
}
