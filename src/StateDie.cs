/*
 * Death state: plays the Die clip, turns off collision and physics, and reports the death with the
 * last shooter.
 */
using UnityEngine;

/// <summary>
/// 死亡
/// </summary>
class StateDie : State
{  
	internal StateDie (Actor actor) : base(actor)
	{
	}

	internal override void Enter (float time)
	{
		base.Enter (time);
		AnimCrossFade ("Die", 0.5f);
		actor.capsuleCollider.enabled = false;
		actor.rigibd.Sleep ();
		actor.OnDie (actor.currShooter);
		if(actor.GetType() == typeof(Monster)){
			actor.animator.speed = 2;
		}
	}

	internal override void Exit ()
	{
		base.Exit ();
		// Any exit from Die, which ChangeState limits to Idle, counts as a respawn.
		actor.OnRespawn ();
	}
}
