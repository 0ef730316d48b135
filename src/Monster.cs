/*
 * Drives one attacking monster. Start loads its stats, sizes the combat trigger to the interest
 * radius, builds a hidden head bar and enters the born state; a second later the monster either
 * walks at the tower or celebrates if the tower is already dead. While it has a target, Update
 * re-enters the walk-to-enemy state once per attack interval. A player entering the trigger
 * becomes the target, and that player leaving sends the monster back to the tower. After death the
 * server waits a second, sinks the body through a synced flag, and destroys it on the network a
 * second later.
 */
using UnityEngine;
using UnityEngine.Networking;

[RequireComponent(typeof(MonsterProperties))]
public partial class Monster : Actor
{
	public SphereCollider combatTrigger;
	public int monsterType=1;

	internal MonsterProperties monsterProperties;
	internal float atkTimer;

	[SyncVar]
	private bool canFadeOutAndDestroy;

	protected override void Awake()
	{
		base.Awake();

		monsterProperties=GetComponent<MonsterProperties>();
	}

	protected override void Start()
	{
		base.Start();

		// InitExtraData must run before the radius and the head bar read the configured stats.
		monsterProperties.InitExtraData();
		if(combatTrigger)
		{
			combatTrigger.radius=monsterProperties.InterestRadius;
		}

		playerHeadBar = Instantiate(Resources.Load<GameObject> ("Prefabs/UI/MonsterHeadBar")).GetComponent<PlayerHeadBar>();
		playerHeadBar.transform.SetParent(UIBattle.instance.playerHeadBarHoder, false);
		playerHeadBar.SetPlayer(this);

		monsterProperties.InitHeadBar();
		// The head bar stays hidden until the first damage that arrives after the born state,
		// because Hurt ignores damage during birth.
		playerHeadBar.gameObject.SetActive(false);

		trans.SetParent(MonsterSpawnManager.instance.monsterHolder);
		Born();
		Invoke("FirstNeedToDo",1.0f);	
	}

	private void Born()
	{
		stateController.ChangeState(StateController.StateEnum.MonsterBorn);
	}

	private void FirstNeedToDo()
	{
		if(Tower.currTower.towerProperties.hasDie)
		{
			HappyRandom();
		}
		else
		{
			AttackTower();
		}
	}

	protected override void Update()
	{
		base.Update();

		if(moveToTarget && !BattleController.hasGameOver)
		{
			atkTimer-=Time.deltaTime;
			if(atkTimer<=0f)
			{
				atkTimer=actorProperties.AttackInterval;
				MoveToAttack();
			}
		}

		// monster fall down, after killed
		if(canFadeOutAndDestroy)
		{
			// lockPosY drops by 0.5 per second, so in the one second before DestroyOnNet it falls
			// about 0.5.
			lockPosY-=Time.deltaTime*0.5f;
		}
	}


	internal void AttackTower()
	{
		moveToTarget=Tower.currTower;
		MoveToAttack();
	}

	private void MoveToAttack()
	{
		stateController.ChangeState(StateController.StateEnum.AIWalkToEnemy);
	}

	internal override void Hurt(Actor shooter, HurtData hurtData)
	{
		if(stateController.currStateEnum==StateController.StateEnum.MonsterBorn)
		{
			return;
		}

		if(!playerHeadBar.gameObject.activeInHierarchy)
		{
			playerHeadBar.gameObject.SetActive(true);
		}

		base.Hurt(shooter, hurtData);
	}

	internal void HappyRandom()
	{
		Invoke("Happy",Random.Range(0,1.0f));
	}

	private void Happy()
	{
		moveToTarget=null;
		stateController.ChangeState(StateController.StateEnum.AIHappy);
	}

	internal override void Die()
	{
		base.Die();

		if(isServer) // _SERVER_
		{
			Invoke("FadeOutAndDestroy",1.0f);
		}
	}

	internal override void OnDie(Actor killer)
	{
		base.OnDie(killer);

		// remove from tower Combat list
		if(Tower.currTower.interestMonsters.Contains(this))
		{
			Tower.currTower.interestMonsters.Remove(this);
		}
	}

	private void FadeOutAndDestroy()
	{
		canFadeOutAndDestroy=true;
		Invoke("DestroyOnNet",1.0f);
	}

	private void DestroyOnNet()
	{
		NetworkServer.Destroy(gameObject);
	}

	internal override int GetTeam()
	{
		return 3;
	}

	internal override Vector3 HurtPos
	{
		get
		{
			return base.transform.position+new Vector3(0f,1f,0f);
		}
	}

	internal void OnCombatTrigger(Player colliderPlayer, bool isEnter)
	{
		if(isEnter)
		{
			// A player target is kept. Only an empty target or a non-player one, such as the
			// tower, is replaced.
			if(!moveToTarget ||
				(moveToTarget.GetType()!=typeof(Player)))
			{
				moveToTarget=colliderPlayer;
				MoveToAttack();
			}
		}
		else
		{
			if(colliderPlayer==moveToTarget)
			{
				AttackTower();
			}
		}
	}
}
