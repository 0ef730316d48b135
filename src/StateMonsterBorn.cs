/*
 * Spawn state for monsters: plays Born, then returns to Idle locally at 0.8 normalized time.
 */
using UnityEngine;

/// <summary>
/// 怪物出生状态
/// </summary>
class StateMonsterBorn : State
{

	internal StateMonsterBorn (Actor actor) : base(actor)
	{
	}

	internal override void Enter (float time)
	{
		base.Enter (time);
		AnimCrossFade ("Born", 0.5f);
	}

	internal override void Update ()
	{
		base.Update ();

		if (actor.animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 0.8f) {
			ChangeToIdleInState (false);
			return;
		}
	}
}
