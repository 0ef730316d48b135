/*
 * Lobs the projectile in an arc through BTween, 0.7 units high over 1.6 seconds, to the locked
 * target's HurtPos as it was at launch. Reaching the end only fades the trails; damage comes only
 * from touching an enemy.
 */
using UnityEngine;

/// <summary>
/// 抛物线飞出
/// </summary>
public class EffectFlyParabola : EffectFly
{

	internal override void SetInfo(Actor shooter, ActorCombat.Combat combat, Actor targetPlayer, Vector3 shooterFrontPos, HurtData hurtData, float atkRange)
	{
		base.SetInfo(shooter, combat, targetPlayer, shooterFrontPos, hurtData, atkRange);

		// Needs a non-null targetPlayer; the aim point passed in plays no part in the path.
		Vector3 targetPos = targetPlayer.HurtPos;
		float height = 0.7f;
		float flyTime = 1.6f;
		BTween.Parabola(trans, targetPos, flyTime, height, true, false, 0f, OnFlyEnd);
	}

	private void FinishTrails()
	{
		for (int i = 0; i < particles.Length; i++)
		{
			particles[i].Stop(true);
		}

		Destroy(base.gameObject, destroyDelay);
	}


	private void OnFlyEnd()
	{
		FinishTrails();
	}
	
	protected override void OnTriggerEnter(Collider other)
	{
		if (createHitOnTrigger)
		{
			Actor target = other.GetComponent<Actor>();
			if (target &&  target.GetTeam() != shooter.GetTeam())
			{
				CreateHitEffects(target);
				createHitOnTrigger = false;

				FinishTrails();
			}
		}
	}
}
