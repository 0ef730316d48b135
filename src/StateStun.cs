/*
 * Plays the stun animation for the given seconds and re-locks the local player's controls every
 * frame. Returns to idle when time runs out.
 */
using UnityEngine;

class StateStun : State
{
	float timer;

	internal StateStun(Actor actor) : base(actor)
	{
		
	}

	internal override void Enter (float time)
	{
		base.Enter (time);
		timer = time;
		AnimCrossFade("Stun", 0.1f);
	}

	internal override void Update ()
	{
		base.Update();
		if (actor.isLocalPlayer) {
			UIBattle.instance.heroCtrlUI.LockAllCtrl(true);
		}
		// A time of zero or less never counts down, so the stun lasts until something else changes
		// the state.
		if (timer > 0) {
			timer -= Time.deltaTime;
			if (timer <= 0) {
				ChangeToIdleInState(false);
			}
		}
	}

	internal override void Exit ()
	{
		base.Exit();
		if (actor.isLocalPlayer) {
			UIBattle.instance.heroCtrlUI.LockAllCtrl(false);
		}
	}
}
