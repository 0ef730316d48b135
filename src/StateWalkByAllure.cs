/*
 * While the authoritative actor has a target, this state keeps its controls locked and each frame
 * turns it toward the target and moves it forward. It goes idle within one unit of the target or
 * once the target is gone.
 */
using UnityEngine;

class StateWalkByAllure : State
{
	internal StateWalkByAllure(Actor actor) : base(actor)
	{
	}

	internal override void Enter (float time)
	{
		base.Enter (time);
		// The crossfade is skipped when the actor is already in Idle, leaving the Run bool to
		// drive that transition.
		if (!actor.animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
		{
			AnimCrossFade("Run", 0.2f);
		}
		actor.animator.SetBool("Run", true);
	}

	internal override void Update ()
	{
		base.Update ();
		actor.animator.SetBool("Run", true);
		if (isAuthorityPlayer)
		{
			if (actor.moveToTarget)
			{
				UIBattle.instance.heroCtrlUI.LockAllCtrl(true);
				float distance = Vector3.Distance(actor.trans.position, actor.moveToTarget.trans.position);
				if (distance > 1.0f)
				{
					// Atan2 of the x offset over the z offset gives the yaw from world forward, so
					// a target straight along +x gives 90 degrees.
					float angleTemp = Mathf.Atan2(actor.moveToTarget.trans.position.x - actor.trans.position.x,
					                              actor.moveToTarget.trans.position.z - actor.trans.position.z) * 180.0f / Mathf.PI;
					actor.trans.eulerAngles = new Vector3(0.0f, angleTemp, 0.0f);
					actor.trans.Translate(Vector3.forward * actor.actorProperties.MoveSpeed * Time.deltaTime);
				}
				else
				{
					ChangeToIdleInState(true);
				}
			}
			else
			{
				ChangeToIdleInState(true);
			}
		}
	}

	internal override void Exit ()
	{
		base.Exit();
		if (isAuthorityPlayer)
		{
			UIBattle.instance.heroCtrlUI.LockAllCtrl(false);
		}
	}
}
