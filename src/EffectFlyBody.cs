/*
 * Launches the shooter itself as the projectile. SetInfo makes the shooter's capsule a trigger so
 * it passes through others. Update then moves the shooter toward targetPos until it is atkRange
 * from shootPos. At that point the collider is restored, the trails stop and, if createHitOnEnd is
 * set, a second shot is requested over the network. Each enemy touched on the way gets the normal
 * hit effect, and if bodyHitPrefab is set, a second effect at its HurtPos that also deals
 * hurtData.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 自身飞出
/// </summary>
public class EffectFlyBody : EffectFly
{

	#region Properties

	public GameObject bodyHitPrefab;
	private bool canFly;

	#endregion


	internal override void SetInfo(Actor shooter, ActorCombat.Combat combat, Actor targetPlayer, Vector3 shooterFrontPos, HurtData hurtData, float atkRange)
	{
		base.SetInfo(shooter, combat, targetPlayer, shooterFrontPos, hurtData, atkRange);

		canFly = true;

		shooter.capsuleCollider.isTrigger = true;
	}
	
	protected override void Update()
	{
		base.Update();

		// Stops once the shooter is destroyed, leaving the trails to the lifetime cap.
		if (canFly && shooter)
		{
			float dis = Vector3.Distance(shootPos, shooter.trans.position);

			if (dis < atkRange)
			{
				shooter.trans.position = Vector3.MoveTowards(shooter.trans.position, targetPos, speed * Time.deltaTime);
			}
			else
			{
				FinishTrails();
				canFly = false;

				if (createHitOnEnd)
				{
					CreateSecondFlyEffects();
				}
			}
		}
	}

	private void CreateSecondFlyEffects()
	{
		if (shooter.isLocalPlayer && !shooter.actorProperties.hasDie)
		{
			// The range is recomputed from the shooter's current state rather than reusing the
			// launch range.
			float atkRange = shooter.actorProperties.AttackRadius(shooter.stateController.currStateEnum);
			shooter.CheckTargetAndForward(shooter.stateController.currStateEnum, shooter.actorCombat.currCombat.type, atkRange);
			if (shooter.atkTargets.Count > 0)
			{
				// Targets are collected as netId values and sent with the projectile's position,
				// the same hurtData and the fresh range.
				List<uint> targetsNetIds = new List<uint>();
				for (int i = 0; i < shooter.atkTargets.Count; i++)
				{
					targetsNetIds.Add(shooter.atkTargets[i].GetComponent<UnityEngine.Networking.NetworkIdentity>().netId.Value);
				}

				shooter.actorCombat.CallCmdSecondShoot(base.transform.position, targetsNetIds.ToArray(), hurtData, atkRange);
			}
		}
	}

	private void FinishTrails()
	{
		shooter.capsuleCollider.isTrigger = false;

		// canFly is still true when Update calls this, so particles stop only on that first call;
		// the collider is restored every time.
		if(canFly)
		{
			for (int i = 0; i < particles.Length; i++)
			{
				particles[i].Stop(true);
			}

			Destroy(base.gameObject, destroyDelay);
		}
	}
	
	protected override void OnTriggerEnter(Collider other)
	{
		Actor target = other.GetComponent<Actor>();
		if (target &&  target.GetTeam() != shooter.GetTeam())
		{
			if (createHitOnTrigger)
			{
				CreateHitEffects(target);
			}

			if (bodyHitPrefab)
			{
				CreateBodyHitEffect(target);
			}
		}
	}

	private void CreateBodyHitEffect(Actor target)
	{
		GameObject bodyHitPref = UnityEngine.Object.Instantiate(bodyHitPrefab, target.HurtPos, Quaternion.identity) as GameObject;

		EffectHit effectHit = bodyHitPref.GetComponent<EffectHit>();
		if (effectHit)
		{
			effectHit.Hurt(shooter, combat, target, hurtData);
		}
	}

}
