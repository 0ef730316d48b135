/*
 * Holds a creature's base combat stats as plain public fields, filled in by loaders such as the
 * hero and tower defense config readers, with a virtual PrintLog that subclasses extend to log
 * their extra fields.
 */
using UnityEngine;

namespace SoltaRen {
	public class CreatureProperties {

		public float maxHP;
		public float hpRecoverPerSecond;
		
		public float maxMP;
		public float mpRecoverPerSecond;

		public float attackPower;
		public float attackRange;
		public float attackSpeed;

		public float armor;
		public float magicPower;
		public float magicResistance;
		
		public float moveSpeed;

		public virtual void PrintLog() {
			Debug.Log ("HP: " + maxHP + ", " + hpRecoverPerSecond + ", MP: " + maxMP + ", " + 
			           mpRecoverPerSecond);
			Debug.Log ("ATT: " + attackPower + ", AR: " + attackRange + ", AS: " + attackSpeed + 
			           ", AM: " + armor + ", MAG: " + magicPower + ", MR:" + magicResistance + 
			           ", SPD: " + moveSpeed);
		}
	}
}
