/*
 * Monster chase state that runs toward moveToTarget until it is within attack radius and then
 * switches to AIAttack. Only the authority side moves the actor or changes state. Other clients
 * only keep the Run flag set.
 */
using UnityEngine;

/// <summary>
/// AI玩家朝敌人走
/// </summary>
class StateAIWalkToEnemy : State
{
	private Monster monster;

	internal StateAIWalkToEnemy(Actor actor) : base(actor)
	{
		monster = actor as Monster;
	}

	internal override void Enter (float time)
	{
		base.Enter (time);
		if (!actor.animator.GetCurrentAnimatorStateInfo (0).IsName ("Idle")) {
			AnimCrossFade ("Run", 0.2f);
		}
		actor.animator.SetBool ("Run", true);
	}

	internal override void Update ()
	{
		base.Update ();
		actor.animator.SetBool ("Run", true);
		// Movement and state decisions happen only where this instance is the authority.
		if (isAuthorityPlayer && actor.moveToTarget) {
			if (!actor.moveToTarget.actorProperties.hasDie) {
				float distance = Vector3.Distance (actor.trans.position, actor.moveToTarget.trans.position);
				if (distance > actor.actorProperties.AttackRadius (StateController.StateEnum.Attack)) {
					// Atan2(dx, dz) gives the yaw measured from +z toward +x, which matches
					// Unity's Y rotation. A target straight along +x gives 90 degrees.
					float facingH = Mathf.Atan2 (actor.moveToTarget.trans.position.x - actor.trans.position.x, actor.moveToTarget.trans.position.z - actor.trans.position.z) * 180 / Mathf.PI;
					// The actor turns a fraction of the way each frame instead of snapping. It
					// then moves along its own forward axis, so it runs on a curve toward the
					// target.
					actor.trans.rotation = Quaternion.Slerp (actor.trans.rotation, Quaternion.Euler (0, facingH, 0), 10 * Time.deltaTime);
					actor.trans.Translate (Vector3.forward * actor.actorProperties.MoveSpeed * Time.deltaTime);
				} else {
					// This goes through ChangeState, so the authority checks apply and the switch
					// reaches every client by command and RPC.
					actor.stateController.ChangeState (StateController.StateEnum.AIAttack);
				}
			} else {

				// The target is dead. If the tower is also dead, the monster goes idle by network
				// command; otherwise it attacks the tower.
				if (Tower.currTower.actorProperties.hasDie) {
					ChangeToIdleInState (true);
				} else {
	                monster.AttackTower();
				}
			}
		}
	}
}
