/*
 * Lures a target toward the caster. SetInfo points the target's moveToTarget at the caster and
 * shows the lure icon, and on the owning client it switches to WalkByAllure. Update re-enters that
 * state whenever the target is more than 1.5 units from the caster. OnRemove releases movement
 * back to Idle.
 */
using UnityEngine;

/// <summary>
/// 引诱
/// </summary>
public class DebuffEffectAllure : DeOrBuffEffect
{

	#region Public

	internal DebuffEffectAllure()
		: base("Effects/BuffAndDebuff/DebuffAllure", false, false, 0)
	{

	}

	internal override void SetInfo(Actor fromPlayer, ActorCombat.Combat combat, Actor toPlayer, float time)
	{
		base.SetInfo(fromPlayer, combat, toPlayer, time);

		toPlayer.moveToTarget = fromPlayer;
		toPlayer.playerHeadBar.SetDebuffTime("Prefabs/UI/Icon_buff/pic_buff_04", time);

		if (toPlayer.isLocalPlayer)
		{
			toPlayer.stateController.ChangeState(StateController.StateEnum.WalkByAllure);
		}
	}

	internal override void Update()
	{
		base.Update();

		if (toPlayer.isLocalPlayer && toPlayer.moveToTarget)
		{
			float dis = Vector3.Distance(toPlayer.trans.position, toPlayer.moveToTarget.trans.position);
			if (dis > 1.5f)
			{
				toPlayer.stateController.ChangeState(StateController.StateEnum.WalkByAllure);
			}
		}
	}

	internal override void OnRemove()
	{
		base.OnRemove();

		if (toPlayer.isLocalPlayer)
		{
			// Movement is released only when no entry in buffs has exactly this type; GetType
			// equality ignores subclasses.
			bool haveAllure = false;
			for (int i = 0; i < toPlayer.buffs.Count; i++)
			{
				if (toPlayer.buffs[i].GetType() == typeof(DebuffEffectAllure))
				{
					haveAllure = true;
					break;
				}
			}

			if (!haveAllure)
			{
				toPlayer.moveToTarget = null;
				toPlayer.stateController.ChangeState(StateController.StateEnum.Idle);
			}
		}
	}

	#endregion

}
