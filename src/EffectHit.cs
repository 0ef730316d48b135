/*
 * A hit effect that plays a random sound and destroys itself after destroyDelay. Through Hurt, it
 * damages the target and applies the shooter's skill debuff. Callers invoke Hurt right after
 * spawning, before Start runs.
 */
using UnityEngine;

/// <summary>
/// 击中
/// </summary>
public class EffectHit : MonoBehaviour
{

	#region Properties

	public AudioClip[] sounds;
	public bool forwardShooter;
	public float destroyDelay = 1f;
	
	#endregion

	private void Start()
	{
		if (sounds != null && sounds.Length > 0)
		{
			int index = UnityEngine.Random.Range(0, sounds.Length);
			SoundPlayer.PlayClipAtPoint(sounds[index], transform.position);
		}

		Destroy(base.gameObject, destroyDelay);
	}

	internal void Hurt(Actor shooter, ActorCombat.Combat combat, Actor target, HurtData hurtData)
	{
		if (target)
		{
			// With forwardShooter, the effect turns to face along the line from the shooter
			// through itself.
			if (forwardShooter)
			{
				Forward(shooter.HurtPos);
			}

			target.Hurt(shooter, hurtData);

			// This is an exact type check, so only a Player applies debuffs found by
			// hurtData.skillNum; buffs are skipped.
			if (shooter.GetType() == typeof(Player))
			{
				CreateDeBuff((Player)shooter, combat, target, hurtData);
			}
		}
	}

	private void Forward(Vector3 shootPos)
	{
		transform.rotation = Quaternion.LookRotation(transform.position - shootPos);
	}

	private void CreateDeBuff(Player shooter, ActorCombat.Combat combat, Actor target, HurtData hurtData)
	{
		DeOrBuff deOrBuff = shooter.playerProperties.GetDeOrBuffBySkillNum(hurtData.skillNum);
		if (deOrBuff != null && !deOrBuff.isBuff)
		{
			deOrBuff.SetInfo(shooter, combat, target);

			target.AddBuff(deOrBuff);
		}
	}

}
