/*
 * One-off idle flourish: plays the Random clip with a sound, then returns to Idle locally.
 */
using UnityEngine;

/// <summary>
/// 状态随机
/// </summary>
class StateIdleRandom : State
{
	internal StateIdleRandom (Actor actor) : base(actor)
	{
	}

	internal override void Enter (float time)
	{
		base.Enter (time);
		AnimCrossFade ("Random", 0.2f);
		actor.rigibd.velocity = Vector3.zero;
		actor.rigibd.angularVelocity = Vector3.zero;
		actor.actorCombat.PlayRandomSound ();
	}

	internal override void Update ()
	{
		base.Update ();

		// Waits until the animator reports Random as current, so the previous clip cannot end this
		// state early.
		if (actor.animator.GetCurrentAnimatorStateInfo (0).IsName ("Random")) {
			if (actor.animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 0.8f) {
				ChangeToIdleInState (false);
			}
		}
	}
}
