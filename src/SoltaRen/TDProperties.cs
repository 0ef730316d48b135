/*
 * Extends the shared creature stats with HP and attack increments and an interest range, which
 * PrintLog adds after the base log.
 */
using UnityEngine;

namespace SoltaRen {
	public class TDProperties : CreatureProperties {
		public float maxHPIncrement;
		public float attackIncrement;
		public float interestRange;

		public override void PrintLog() {
			base.PrintLog ();
			Debug.Log ("HP INC: " + maxHPIncrement + "; ATT INC: " + attackIncrement + "; INT RANGE: " + interestRange);
		}
	}

}
