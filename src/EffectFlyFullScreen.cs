/*
 * Flies straight along the shot direction with no range check until it hits its first enemy. It
 * then removes the bird object at once and lets the trails fade. SetInfo faces it from shootPos
 * toward the aim point.
 */
using UnityEngine;

/// <summary>
/// 全屏飞出
/// </summary>
public class EffectFlyFullScreen : EffectFly
{

	#region Properties

	public GameObject bird;
	private bool canFly;

	#endregion

	internal override void SetInfo(Actor shooter, ActorCombat.Combat combat, Actor targetPlayer, Vector3 shooterFrontPos, HurtData hurtData, float atkRange)
	{
		base.SetInfo(shooter, combat, targetPlayer, shooterFrontPos, hurtData, atkRange);

		base.transform.rotation = Quaternion.LookRotation(targetPos - shootPos);
		canFly = true;

		UnityEngine.Object.Destroy(base.gameObject, 5f);
	}

	protected override void Update()
	{
		base.Update();

		if (canFly)
		{
			// Translate works in local space, so the movement follows the rotation set in SetInfo.
			trans.Translate(Vector3.forward * speed * Time.deltaTime);
		}
	}

	private void FinishTrails()
	{
		if (bird)
		{
			UnityEngine.Object.Destroy(bird);
		}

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
