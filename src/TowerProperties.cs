/*
 * Holds the tower's combat stats. InitExtraData replaces the field defaults with the tower entry
 * of the shared tower-defense config and then raises them by per-group increments. The tower never
 * moves.
 */
using UnityEngine;
using UnityEngine.Networking;

public class TowerProperties : ActorProperties
{
	// props
	// hp
	private float hpMax=10000f; // default values
	// physics
	private float outputHurt=200; // default values

	private float attackSpeed=1f;
	private float attackRadius=2f;
	internal override float AttackInterval
	{
		get
		{
			return 1/attackSpeed;
		}
	}
	internal override float MoveSpeed
	{
		get
		{
			return 0f;
		}
	}
	internal override float AttackRadius(StateController.StateEnum stateEnum)
	{
		return attackRadius;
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
		SoltaRen.TDProperties towerProps = SoltaRen.TowerDefenseConfig.Instance.GetProperties(SoltaRen.TDType.Tower);

		hp=hpMax=towerProps.maxHP;
		outputHurt=towerProps.attackPower;
		attackSpeed=towerProps.attackSpeed;
		attackRadius=towerProps.attackRange;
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
