/*
 * Monster attack that aims its hit at the chosen move target. When there is no target, it attacks
 * the tower. The swing timing and the clip handling come from StateAttack.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// AI玩家攻击
/// </summary>
class StateAIAttack : StateAttack
{
	private Monster monster;

	internal StateAIAttack (Actor actor) : base(actor)
	{
		// With a single clip name, the index advance in StateAttack.Enter wraps to 0 every time,
		// so every AI swing uses attack1 with combatNum 1.
		animNames = new string[] { "Attack" };
		monster = actor as Monster;
	}

	/// <summary>
	/// 本机玩家创建伤害特效
	/// </summary>
	protected override void LocalPlayerCreateHurtEff()
	{
		actor.hasShootEffect = true;
		if (isAuthorityPlayer) {
			if (actor.moveToTarget)
			{
                actor.trans.LookAt(actor.moveToTarget.trans);

				// True only when the current combat has a hurt effect prefab that carries an
				// EffectHit component.
				bool isHit = (actor.actorCombat.currCombat.hurtEffPrefab && actor.actorCombat.currCombat.hurtEffPrefab.GetComponent<EffectHit>()) ? true :false;

				uint[] targetNetIds = new uint[]{ actor.moveToTarget.GetComponent<NetworkIdentity> ().netId.Value };

				StartCommad (isHit, targetNetIds);
            } else{

                monster.AttackTower();
            }
		}
	}
}
