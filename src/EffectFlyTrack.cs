/*
 * Homes on the locked target by chasing its HurtPos every frame, and only that target can trigger
 * the hit. With no target, or once the target is destroyed, it flies toward the last aim point. In
 * that case it ends at atkRange from shootPos, like the straight projectile.
 */
using UnityEngine;

/// <summary>
/// 追踪飞出
/// </summary>
public class EffectFlyTrack : EffectFly
{

	#region Properties

	private bool canFly;

	#endregion

	internal override void SetInfo(Actor shooter, ActorCombat.Combat combat, Actor targetPlayer, Vector3 shooterFrontPos, HurtData hurtData, float atkRange)
	{
		base.SetInfo(shooter, combat, targetPlayer, shooterFrontPos, hurtData, atkRange);
		canFly = true;
	}
	
	protected override void Update()
	{
		base.Update();

		if (canFly)
		{
			if (target)
			{
				// targetPos keeps the last position, so losing the target continues the flight
				// toward where it was.
				targetPos = target.HurtPos;
				trans.position = Vector3.MoveTowards(trans.position, targetPos, speed * Time.deltaTime);
			}
			else
			{
				float dis = Vector3.Distance(shootPos, trans.position);
				if (dis < atkRange)
				{
					trans.position = Vector3.MoveTowards(trans.position, targetPos, speed * Time.deltaTime);
				}
				else
				{
					FinishTrails();
					canFly = false;

					if (createHitOnEnd)
					{
						shooter.CheckTargetAndForward(shooter.stateController.currStateEnum, shooter.actorCombat.currCombat.type);
						CreateHitEffects(null);
					}
				}
			}
		}
	}

	private void FinishTrails()
	{
		for (int i = 0; i < particles.Length; i++)
		{
			particles[i].Stop(true);
		}

		Destroy(base.gameObject, destroyDelay);
	}
	
	protected override void OnTriggerEnter(Collider other)
	{
		if (createHitOnTrigger && canFly)
		{
			Actor target = other.GetComponent<Actor>();
			// Other actors are ignored, even enemies in the path.
			if (target && target == this.target)
			{
				CreateHitEffects(target);
				FinishTrails();

				canFly = false;
			}
		}
	}
}
