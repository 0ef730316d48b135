/*
 * Gives hero stats their own type with no fields beyond CreatureProperties.
 */
using UnityEngine;

namespace SoltaRen {
	public class HeroProperties : CreatureProperties {
	}
}
