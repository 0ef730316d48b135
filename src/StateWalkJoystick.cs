/*
 * Each frame, turns the authoritative Player to the joystick direction relative to the camera and
 * moves it forward, unless a skill has locked the joystick.
 */
using UnityEngine;

class StateWalkJoystick : State
{
	Player player;
	
	internal StateWalkJoystick(Actor actor) : base(actor)
	{
		player = actor as Player;
	}
	
	internal override void Enter (float time)
	{
		base.Enter (time);
		AnimCrossFade("Run", 0f);
		actor.animator.SetBool("Run", true);
	}
	
	internal override void Update ()
	{
		actor.animator.SetBool("Run", true);
		if (isAuthorityPlayer && !player.lockJoystickForSkill)
		{
			base.Update ();
			// With radian 0 and camera yaw 0, the angle is 90 degrees.
			float angle = 
				UIBattle.instance.cameraTrans.eulerAngles.y + player.joystickRadian * 180.0f / Mathf.PI + 90.0f;
			actor.trans.rotation = Quaternion.Euler(0f, angle, 0f);
			actor.trans.Translate(Vector3.forward * player.playerProperties.MoveSpeed * Time.deltaTime);

			// Animation plays faster as move speed rises above normal; Exit resets the speed to 1.
			actor.animator.speed = player.playerProperties.MoveSpeed / player.playerProperties.MoveSpeedNormal;
		}
	}
	
	internal override void Exit ()
	{
		base.Exit();
		actor.animator.speed = 1f;
	}
}
