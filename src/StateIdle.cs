/*
 * Rest state that clears running and motion. On the authority side, it requests the Random state
 * after a random wait.
 */
using UnityEngine;

/// <summary>
/// 空闲
/// </summary>
class StateIdle : State
{
	private float randomTimer;

	internal StateIdle (Actor actor) : base(actor)
	{
	}

	internal override void Enter (float time)
	{
		base.Enter (time);
		// Coming from Die snaps to Idle at once. When Run is current, no cross-fade is issued and
		// only the Run flag is cleared.
		if(!actor.animator.GetCurrentAnimatorStateInfo(0).IsName("Run")){
			if (actor.animator.GetCurrentAnimatorStateInfo (0).IsName ("Die")) {
				AnimCrossFade ("Idle", 0);
			} else {
				AnimCrossFade ("Idle", 0.2f);
			}
		}
		actor.animator.SetBool ("Run", false);
		actor.rigibd.velocity = Vector3.zero;
		actor.rigibd.angularVelocity = Vector3.zero;

		randomTimer = Random.Range (2f, 10f);
	}

	internal override void Update ()
	{
		base.Update ();
		
		actor.animator.SetBool ("Run", false);

		if (isAuthorityPlayer) {
			randomTimer -= Time.deltaTime;
			if (randomTimer <= 0) {
				// The timer is reset before the request, so a rejected ChangeState waits another 2
				// to 10 seconds instead of retrying every frame.
				randomTimer = Random.Range (2f, 10f);
				actor.stateController.ChangeState (StateController.StateEnum.Random);
			}
		}
	}
}
