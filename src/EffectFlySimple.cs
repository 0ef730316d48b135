/*
 * Flies straight toward the aim point until it hits its first enemy or reaches atkRange from
 * shootPos, then fades its trails and is destroyed. At range, createHitOnEnd runs the shooter's
 * target check and spawns a hit effect that has no target.
 */
using UnityEngine;

/// <summary>
/// 简易飞出
/// </summary>
public class EffectFlySimple : EffectFly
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
			// Range is measured from shootPos, the shooter's HurtPos at launch, not from where the
			// projectile spawned.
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
			if (target &&  target.GetTeam() != shooter.GetTeam())
			{
				CreateHitEffects(target);
				canFly = false;
				
				FinishTrails();
			}
		}
	}
}
