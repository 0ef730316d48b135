/*
 * Holds a monster's combat stats. InitExtraData replaces the field defaults with the config entry
 * for the owner's monsterType and then raises them for the current spawn group. Attack speed means
 * attacks per second, and move speed is stored scaled by 100.
 */
using UnityEngine;
using UnityEngine.Networking;

public class MonsterProperties : ActorProperties
{
	// props
	// hp
	private float hpMax=1000f; // default values
	// physics
	private float outputHurt=50; // default values

	private float attackSpeed=1f;
	private float attackRadius=2f;
	private float interestRadius=2.5f;
	private float moveSpeed=390; // default values
	internal override float AttackInterval
	{
		get
		{
			// An attack speed of 2 gives a 0.5 second interval. A zero speed gives infinity in
			// float division.
			return 1/attackSpeed;
		}
	}
	internal override float MoveSpeed
	{
		get
		{
			return moveSpeed*0.01f;
		}
	}
	internal override float AttackRadius(StateController.StateEnum stateEnum)
	{
		return attackRadius;
	}
	internal float InterestRadius
	{
		get
		{
			return interestRadius;
		}
	}
	internal override HurtData.Type HurtType(StateController.StateEnum stateEnum)
	{
		return HurtData.Type.Physical;
	}
	internal override float OutputHurt(StateController.StateEnum stateEnum, HurtData.Type type)
	{
		return outputHurt;
	}
	internal float HPMax
	{
		get
		{
			return hpMax;
		}
	}

	internal void InitExtraData()
	{
		int theMonsterType=(actor as Monster).monsterType;
		SoltaRen.TDProperties towerProps = SoltaRen.TowerDefenseConfig.Instance.GetProperties((SoltaRen.TDType)theMonsterType);

		hp=hpMax=towerProps.maxHP;
		outputHurt=towerProps.attackPower;
		attackSpeed=towerProps.attackSpeed;
		attackRadius=towerProps.attackRange;
		interestRadius=towerProps.interestRange;
		moveSpeed=towerProps.moveSpeed;
		// level up
		hp=hpMax+=towerProps.maxHPIncrement*(MonsterSpawnManager.instance.currGroupNum-1);
		outputHurt+=towerProps.attackIncrement*(MonsterSpawnManager.instance.currGroupNum-1);
	}

	internal void InitHeadBar()
	{
		actor.playerHeadBar.SetHPMax(HPMax);
		actor.playerHeadBar.SetHP(HPMax);
	}
}
