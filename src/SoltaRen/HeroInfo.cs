/*
 * Builds one hero's read-only description from a CSV file whose values sit in column 1. Fixed rows
 * are read in order: name, hero id, introduction, eleven stats into a HeroProperties, then three
 * skills, each parsed by HeroSkill from one row. PrintLog writes all of it to the console.
 */
using UnityEngine;

namespace SoltaRen {
	/// <summary>
	/// Hero info. Only the hero info should have the file path & file name.
	/// </summary>
	public class HeroInfo {

		public readonly int uid;
		public readonly string name;
		public readonly string heroID;
		public readonly string introduction;

		public readonly HeroProperties properties;
		public readonly HeroSkill[] skills;

		public HeroInfo (int id, string csvFilePath) {
			// Load data from csv file
			uid = id;
			
			Debug.Log ("Load: " + csvFilePath);
			CsvData data = new CsvData (csvFilePath);
			int row = 0;
			name = data.GetDataByIndex(row++, 1);
			heroID = data.GetDataByIndex(row++, 1);
			introduction = data.GetDataByIndex(row++, 1);
			// A quoted value has its first and last characters cut, so "Brave" in quotes becomes
			// Brave.
			if (introduction.StartsWith ("\"")) {
				introduction = introduction.Substring(1, introduction.Length - 2);
			}
			// Skips two rows between sections: the stats start at row 5, and after the second skip
			// the skills start at row 18.
			row += 2;
			HeroProperties p = new HeroProperties ();
			p.maxHP = float.Parse (data.GetDataByIndex(row++, 1));
			p.hpRecoverPerSecond = float.Parse (data.GetDataByIndex(row++, 1));
			p.maxMP = float.Parse (data.GetDataByIndex(row++, 1));
			p.mpRecoverPerSecond = float.Parse (data.GetDataByIndex(row++, 1));
			p.attackPower = float.Parse (data.GetDataByIndex(row++, 1));
			p.attackRange = float.Parse (data.GetDataByIndex(row++, 1));
			p.attackSpeed = float.Parse (data.GetDataByIndex(row++, 1));
			p.armor = float.Parse (data.GetDataByIndex(row++, 1));
			p.magicPower = float.Parse (data.GetDataByIndex(row++, 1));
			p.magicResistance = float.Parse (data.GetDataByIndex(row++, 1));
			p.moveSpeed = float.Parse (data.GetDataByIndex(row++, 1));
			properties = p;
			row += 2;
			skills = new HeroSkill[3];
			skills [0] = new HeroSkill (data, row++);
			skills [1] = new HeroSkill (data, row++);
			skills [2] = new HeroSkill (data, row++);
		}

		public void PrintLog() {
			Debug.LogWarning (name + " - [" + heroID + "] uid: " + uid);
			Debug.Log (introduction);
			properties.PrintLog ();
			skills [0].PrintLog ();
			skills [1].PrintLog ();
			skills [2].PrintLog ();
		}
	}
}
