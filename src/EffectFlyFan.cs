/*
 * Splits one shot into a fan of six projectiles spread over 60 degrees. SetInfo computes a heading
 * for each branch, keeps the first for this object and clones the object for the rest. Every
 * branch gets the same volley tag and flies straight until it is atkRange from shootPos. A branch
 * stops on its first enemy, and the tag it leaves on that actor makes the volley's other branches
 * pass through it.
 */
using UnityEngine;

/// <summary>
/// 扇形飞出
/// </summary>
public class EffectFlyFan : EffectFly
{

	#region Properties

	private bool canFly;
	private string currRandomStr;
	private float fanAngle = 60f;
	private int branchCount = 6;

	#endregion

	internal override void SetInfo(Actor shooter, ActorCombat.Combat combat, Actor targetPlayer, Vector3 shooterFrontPos, HurtData hurtData, float atkRange)
	{
		// The volley tag is built from the current time and a random number from 0 to 99, and is
		// shared by every branch of this call.
		currRandomStr = Time.time.ToString() + UnityEngine.Random.Range(0, 100).ToString();

		float dis = Vector3.Distance(shooterFrontPos, base.transform.position) + 0.3f;
		// Atan2(x, z) measures the heading from +z toward +x in radians, which matches the Sin for
		// x and Cos for z below.
		float mainAngle = Mathf.Atan2(shooterFrontPos.x - base.transform.position.x, shooterFrontPos.z - base.transform.position.z);
		mainAngle -= fanAngle * Mathf.PI / 180 * 0.5f;

		for (int i = 0; i < branchCount; i++)
		{
			// Example: aiming straight along +z gives mainAngle 0, shifted by half the fan to -30
			// degrees; with 12-degree steps the six branches head at -30, -18, -6, 6, 18 and 30
			// degrees.
			float angleInter = fanAngle / (branchCount - 1);
			float currAngleRadin = mainAngle + i * angleInter * Mathf.PI / 180;

			// Branch aim points lie at distance dis around the shooter's position, at the aim
			// point's height.
			Vector3 currShooterFrontPos = shooter.trans.position;
			currShooterFrontPos.y = shooterFrontPos.y;
			currShooterFrontPos.x += Mathf.Sin(currAngleRadin) * dis;
			currShooterFrontPos.z += Mathf.Cos(currAngleRadin) * dis;

			if (i == 0)
			{
				SetInfoDo(shooter, combat, targetPlayer, currShooterFrontPos, hurtData, atkRange, currRandomStr);
			}
			else
			{
				EffectFlyFan copyPref = (GameObject.Instantiate(gameObject, base.transform.position, Quaternion.identity) as GameObject).GetComponent<EffectFlyFan>();
				// Clones get SetInfoDo directly, so they do not spawn further branches.
				copyPref.SetInfoDo(shooter, combat, targetPlayer, currShooterFrontPos, hurtData, atkRange, currRandomStr);
			}
		}
	}


	private void SetInfoDo(Actor shooter, ActorCombat.Combat combat, Actor targetPlayer, Vector3 shooterFrontPos, HurtData hurtData, float atkRange, string currRandomStr)
	{
		this.currRandomStr = currRandomStr;

		base.SetInfo(shooter, combat, targetPlayer, shooterFrontPos, hurtData, atkRange);
		canFly = true;
	}
	
	protected override void Update()
	{
		base.Update();

		if (canFly)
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
			// Skips actors already tagged by this volley, so each target is hit by at most one
			// branch.
			if (target &&  target.GetTeam() != shooter.GetTeam() && !target.shootRandomStr.Equals(currRandomStr))
			{
				CreateHitEffects(target);
				target.shootRandomStr = currRandomStr;
				canFly = false;
				
				FinishTrails();
			}
		}
	}
}
