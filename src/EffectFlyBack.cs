/*
 * Flies out toward the aim point and then comes back to the shooter. On the way out it moves
 * toward targetPos until it is more than atkRange from shootPos. It then swaps in the return hurt
 * data and homes on the shooter's current HurtPos. Near the shooter the ball particles stop at 2
 * units and everything else at 0.2 units, after which the object is destroyed. Enemies touched on
 * either leg are hit until then.
 */
using UnityEngine;

/// <summary>
/// 飞击
/// </summary>
public class EffectFlyBack : EffectFly
{

	#region Properties

	public ParticleSystem[] ballParticles;
	private bool backing;
	private bool hasFinishBalls;
	private bool hasFinishTrails;
	private HurtData flyBackHurtData;

	#endregion

	internal void SetFlyBackOutputHurt(HurtData flyBackHurtData)
	{
		this.flyBackHurtData = flyBackHurtData;
	}

	internal override void SetInfo(Actor shooter, ActorCombat.Combat combat, Actor targetPlayer, Vector3 shooterFrontPos, HurtData hurtData, float atkRange)
	{
		base.SetInfo(shooter, combat, targetPlayer, shooterFrontPos, hurtData, atkRange);

		backing = false;
		hasFinishBalls = false;
		hasFinishTrails = false;

		// This makes the return damage equal to the outbound damage, so a different value must be
		// set with SetFlyBackOutputHurt after this call.
		SetFlyBackOutputHurt(hurtData);
	}

	protected override void Update()
	{
		base.Update();

		if (!backing)
		{
			trans.position = Vector3.MoveTowards(trans.position, targetPos, speed * Time.deltaTime);

			float dis = Vector3.Distance(shootPos, trans.position);
			if (dis > atkRange)
			{
				hurtData = flyBackHurtData;
				backing = true;
			}
		}
		else
		{
			trans.position = Vector3.MoveTowards(trans.position, shooter.HurtPos, speed * Time.deltaTime);

			float dis = Vector3.Distance(shooter.HurtPos, trans.position);
			if (!hasFinishBalls && dis < 2)
			{
				FinishBalls();
				hasFinishBalls = true;
			}

			if (!hasFinishTrails && dis < 0.2f)
			{
				FinishTrails();
				hasFinishTrails = true;

				// The optional end hit once back at the shooter gets no target, so it deals no
				// damage itself.
				if (createHitOnEnd)
				{
					shooter.CheckTargetAndForward(shooter.stateController.currStateEnum, shooter.actorCombat.currCombat.type);
					CreateHitEffects(null);
				}
			}
		}
	}

	private void FinishBalls()
	{
		if (ballParticles != null)
		{
			for (int i = 0; i < ballParticles.Length; i++)
			{
				// Stop(false) halts only the listed systems, not their children.
				ballParticles[i].Stop(false);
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
		if (createHitOnTrigger && !hasFinishTrails)
		{
			Actor target = other.GetComponent<Actor>();
			if (target &&  target.GetTeam() != shooter.GetTeam())
			{
				CreateHitEffects(target);
			}
		}
	}
}
