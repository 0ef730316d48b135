/*
 * Attack state for a single named skill clip. It reuses StateAttack's update, hit and damage path.
 */
using UnityEngine;

/// <summary>
/// 技能使用中
/// </summary>
class StateSkill : StateAttack
{
	internal StateSkill (Actor actor, string animationName) : base (actor)
	{
		animNames = new string[] { animationName };				// 动画名称
	}

	/// <summary>
	/// Replaces the base Enter without calling it, so the clip index never advances and stays 0,
	/// which makes animNames[animIndex] the skill name.
	/// </summary>
	internal override void Enter (float time)
	{
		actor.hasShootEffect = false;
		hasCreateHitEffect = false;

		InitRigibody ();

        switch (animNames[0])
        {
            case "Skill1":
                actor.actorCombat.currCombat = actor.actorCombat.skill1;
                hitNormalizedTime = actor.actorCombat.skill1.hurtNormalizedTime;
                canPlayAnim = actor.actorCombat.skill1.playAnim;
                // Skills use combatNum 4 to 6. StartCommad sends them as skillNum 1 to 3, and
                // Update skips attack-interval speed matching for them.
                combatNum = 4;
                break;
            case "Skill2":
                actor.actorCombat.currCombat = actor.actorCombat.skill2;
                hitNormalizedTime = actor.actorCombat.skill2.hurtNormalizedTime;
                canPlayAnim = actor.actorCombat.skill2.playAnim;
                combatNum = 5;
                break;
            case "Skill3":
                actor.actorCombat.currCombat = actor.actorCombat.skill3;
                hitNormalizedTime = actor.actorCombat.skill3.hurtNormalizedTime;
                canPlayAnim = actor.actorCombat.skill3.playAnim;
                combatNum = 6;
                break;
        }
        // Capped for the same reason as in StateAttack: Update leaves the state at 0.8 normalized
        // time, so a later hit moment would never be reached.
        if (hitNormalizedTime > 0.8f)
        {
            hitNormalizedTime = 0.8f;
        }
        CheckPlayAnimtion();
    }
}
