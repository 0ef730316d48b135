/*
 * Runs the defended tower. In tower-defense and VR modes it registers itself as the static
 * currTower, loads its stats, and keeps a list of monsters in range, fed by server-side trigger
 * reports. Once per attack interval it picks the nearest living listed monster beyond a minimum
 * distance, and it fires a projectile effect only when the turret faces that monster within ten
 * degrees; between shots the turret turns toward the target. Damage fades in smoke and then fire.
 * Death ends the game, swaps in the ruined turret models and makes every living monster celebrate.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

[RequireComponent(typeof(TowerProperties))]
public class Tower : Actor
{
	// UI
	public Transform turretBase;
	public Transform turret;

	public Transform turretBase2;
	public Transform turret2;

	public SphereCollider combatTriggerCollider;
	public ParticleSystem smoke;
	public ParticleSystem fire;
	public ParticleSystem explo;

	public AudioClip exploSound;
	// props
	internal TowerProperties towerProperties;

	private Animator _animator;
	/// <summary>
	/// This is set in Awake only in tower-defense and VR modes. Monsters read it to find and check
	/// their target.
	/// </summary>
	internal static Tower currTower=null;

	private float smokeStart=0.6f;
	private BMath.KB kbSmoke;
	private float fireStart=0.4f;
	private BMath.KB kbFire;

	protected override void Awake()
	{
		base.Awake();

		towerProperties=GetComponent<TowerProperties>();
		_animator = GetComponent<Animator> ();

		turretBase2.gameObject.SetActive(false);
		turret2.gameObject.SetActive(false);


		rigibd.mass=1000f;

		if(SoltaRen.GlobalVars.GetGameMode()==SoltaRen.GameMode.TowerDefense || SoltaRen.GlobalVars.GetGameMode()==SoltaRen.GameMode.VR)
		{
			currTower=this;
		}
	}

	protected override void Start()
	{
		base.Start();

		towerProperties.InitExtraData();
		combatTriggerCollider.radius=towerProperties.AttackRadius(StateController.StateEnum.AIAttack);

		// head bar
		playerHeadBar = Instantiate(Resources.Load<GameObject> ("Prefabs/UI/TowerHeadBar")).GetComponent<PlayerHeadBar>();
		playerHeadBar.transform.SetParent(UIBattle.instance.playerHeadBarHoder, false);
		playerHeadBar.SetPlayer(this);
		towerProperties.InitHeadBar();

		// Hurt uses these k and b pairs as alpha = k*HP + b for the smoke and fire colours.
		kbSmoke=BMath.GetKB(towerProperties.HPMax*smokeStart,0,0,1);
		kbFire=BMath.GetKB(towerProperties.HPMax*fireStart,0,0,1);
	}

	protected override void Update()
	{
		base.Update();

		// Rotation and local position are reset every frame, which pins the tower in place
		// whatever physics does to it.
		trans.eulerAngles=Vector3.zero;
		trans.localPosition=Vector3.zero;

		if(!towerProperties.hasDie)
		{
			shootTimer-=Time.deltaTime;
			if(shootTimer<=0f)
			{
				shootTimer=towerProperties.AttackInterval;
				CheckShootTarget();
				Shoot();
			}

			if(shootTarget)
			{
				Quaternion dirEnemy = Quaternion.LookRotation(shootTarget.trans.position - turret.position);
				// Slerp at 10 times deltaTime eases toward the target. At 60 fps, each frame
				// covers about a sixth of the remaining angle.
				turret.rotation = Quaternion.Slerp(turret.rotation, dirEnemy, 10f*Time.deltaTime);

				Vector3 baseAngles = turretBase.eulerAngles;
				baseAngles.y=turret.eulerAngles.y;
				turretBase.eulerAngles = baseAngles;
			}
		}
	}

	/// <summary>
	/// Monsters closer than shootDisLimit are released as targets and skipped in selection, so the
	/// tower never fires within 3 units.
	/// </summary>
	private float shootDisLimit=3f;
	private float shootAngleLimit=10f;
	private Monster shootTarget;
	internal List<Monster> interestMonsters=new List<Monster>();


	private float shootTimer;
	private void CheckShootTarget()
	{
		if(shootTarget!=null)
		{
			float dis=Vector3.Distance(trans.position,shootTarget.trans.position);
			if(dis<shootDisLimit)
			{
				shootTarget=null;
			}
		}

		// A new target is chosen when there is none, when the current one has died, or when it has
		// left the range list.
		if(shootTarget==null || shootTarget.monsterProperties.hasDie || !interestMonsters.Contains(shootTarget))
		{
			shootTarget=null;
			float smallestDis=float.MaxValue;
			for(int i=0;i<interestMonsters.Count;i++)
			{
				Monster monster=interestMonsters[i];
				if(monster && !monster.monsterProperties.hasDie)
				{
						float dis=Vector3.Distance(trans.position,monster.trans.position);
						// For example, with monsters at 2, 5 and 4 units, the one at 4 is picked,
						// because 2 is under the minimum.
						if(dis<smallestDis && dis>=shootDisLimit)
						{
							smallestDis=dis;
							shootTarget=monster;
						}
				}
			}
		}
	}

	private void Shoot()
	{
		if(shootTarget)
		{
			// If the turret is not yet within the angle limit, the next attempt comes after 0.5 s
			// instead of a full attack interval.
			if(AngleToTarget()<shootAngleLimit)
			{
				GameObject effect = Instantiate(actorCombat.attack1.hurtEffPrefab, actorCombat.attack1.hurtEffPos.position, Quaternion.identity) as GameObject;
				HurtData hurtData=new HurtData();
				hurtData.stateEnum=StateController.StateEnum.Attack;
				hurtData.type=HurtData.Type.Physical;
				hurtData.skillNum=1;
				hurtData.damage=towerProperties.OutputHurt(StateController.StateEnum.Attack,HurtData.Type.Physical);
				hurtData.penetration=0f;
				// Damage is packed into hurtData and handed, with the target, to the spawned
				// EffectFly; no damage is applied in this method.
				effect.GetComponent<EffectFly>().SetInfo(this, actorCombat.attack1, shootTarget,
					Vector3.zero, hurtData,towerProperties.AttackRadius(StateController.StateEnum.Attack));
			}
			else
			{
				//wait
				shootTimer=0.5f;
			}
		}
	}

	private float AngleToTarget()
	{
		Vector3 toe = shootTarget.trans.position - turret.position;
		return Vector3.Angle(turret.TransformDirection(Vector3.forward), toe);
	}

	internal override void Hurt(Actor shooter, HurtData hurtData)
	{
		base.Hurt(shooter, hurtData);

		// UI
		if(towerProperties.HP<towerProperties.HPMax*smokeStart)
		{
			if(!smoke.isPlaying)
			{
				smoke.Play();
			}
			Color color=smoke.startColor;
			color.a=kbSmoke.k*towerProperties.HP+kbSmoke.b;
			smoke.startColor=color;
		}

		if(towerProperties.HP<towerProperties.HPMax*fireStart)
		{
			if(!fire.isPlaying)
			{
				fire.Play();
			}
			Color color=fire.startColor;
			color.a=kbFire.k*towerProperties.HP+kbFire.b;
			fire.startColor=color;
		}
	}

	internal override void Die()
	{
		base.Die();

		if(playerHeadBar)
		{
			playerHeadBar.gameObject.SetActive(false);
		}

		UIBattleTowerDefense.instanceTD.TriggerGameEnd(false);

		MusicPlayer.Stop();

		Explosion();
		Invoke("PlayerMonsterHappySound",1.0f);

		// monster happy randomly
		foreach (NetworkIdentity networkIdentity in ClientScene.objects.Values)
		{
			if(networkIdentity)
			{
				Monster monster=networkIdentity.GetComponent<Monster>();
				if(monster && !monster.actorProperties.hasDie)
				{
					monster.HappyRandom();
				}
			}
		}
	}

	private void Explosion()
	{
		// Disabling the range trigger and clearing the list stop any further targeting.
		capsuleCollider.enabled=false;
		combatTriggerCollider.enabled=false;

		interestMonsters.Clear();

		// asset
		fire.Stop();
		explo.Play(true);

		turretBase.gameObject.SetActive(false);
		turret.gameObject.SetActive(false);

		turretBase2.gameObject.SetActive(true);
		turret2.gameObject.SetActive(true);

		_animator.Play ("Die");
		if(exploSound)
		{
			SoundPlayer.PlayClipAtPoint(exploSound, trans.position);
		}
	}

	private void PlayerMonsterHappySound()
	{
		if(UIBattleTowerDefense.instanceTD.monsterHappySound)
		{
			SoundPlayer.PlayClipAtPoint(UIBattleTowerDefense.instanceTD.monsterHappySound, Vector3.zero);
		}
	}	




	internal void OnCombatTrigger(Monster colliderMonster, bool isEnter)
	{
		if(isEnter)
		{
			// Dead monsters and monsters already listed are not added, so the list holds no
			// duplicates.
			if(!colliderMonster.monsterProperties.hasDie && !interestMonsters.Contains(colliderMonster))
			{
				interestMonsters.Add(colliderMonster);
			}
		}
		else
		{
			if(interestMonsters.Contains(colliderMonster))
			{
				interestMonsters.Remove(colliderMonster);
			}
		}
	}

	internal override Vector3 HurtPos
	{
		get
		{
			return base.transform.position+new Vector3(0f,2.5f,0f);
		}
	}
}
