/*
 * Holds an actor's current State, ticks it every frame and routes state changes through the
 * network. On the authority side, ChangeState checks the request and sends CmdChangeState to the
 * server. The server calls RpcChangeState on every client, and ClientChangeState then exits the
 * old state and enters the new one. The authority is the local player for a Player and the server
 * for a Monster, so for other actor types isAuthorityPlayer stays false and ChangeState always
 * returns false. Idle has its own command path that skips dead actors.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 状态控制器，用来控制角色的状态(行为)
/// </summary>
public partial class StateController : NetworkBehaviour
{
	
	internal State currState;						//当前状态
	internal StateEnum currStateEnum;
	/// <summary>
	/// States are created on first use and then reused, so their fields, such as StateAttack's clip
	/// index, carry over between entries.
	/// </summary>
	internal Dictionary<StateEnum, State> states = new Dictionary<StateEnum, State>();	//状态字典

	private Actor actor;							//当前的角色
	private bool isAuthorityPlayer;			    //本机玩家是否是权威玩家

	private void Awake ()
	{
		actor = GetComponent<Actor> ();
	}

	private void Start(){
		if(actor.GetType() == typeof(Player)){
			isAuthorityPlayer = isLocalPlayer;
		}else if(actor.GetType() == typeof(Monster)){
			isAuthorityPlayer = isServer;
		}
	}

	private void Update ()
	{
		if (currState != null) {
			currState.Update ();
		}
	}

	/// <summary>
	/// 离线随机切换动画
	/// </summary>
	internal void RandomAnimationOffline(){
		// Switches only this instance, without any ChangeState checks or network call.
		ClientChangeState (StateEnum.Random, 0);
	}

	/// <summary>
	/// 改变状态
	/// </summary>
	/// <param name="toStateEnum">To state enum.</param>
	internal bool ChangeState (StateEnum toStateEnum)
	{
		return ChangeState (toStateEnum, 0);
	}

	/// <summary>
	/// 改变状态
	/// </summary>
	/// <param name="toStateEnum">To state enum.</param>
	/// <param name="time">Time.</param>
	internal bool ChangeState (StateEnum toStateEnum, float time)
	{
		// Requests are accepted only on the authority side while connected, and none are accepted
		// once the battle is over.
		if (isAuthorityPlayer && BUNetManager.Instance.IsConnected) {
			if (UIBattle.instance && BattleController.hasGameOver) {
				return false;
			}

			bool canChange = true;

			//游戏结束后尸体保持倒地状态
			if (currStateEnum == StateEnum.Die && toStateEnum == StateEnum.Die) {
				return false;
			}

			//尸体不能改变状态
			if(toStateEnum != StateEnum.Die && actor.actorProperties.hasDie){
				return false;
			}

			//1.连续攻击，则无视更新
			//2.相同状态时忽略
			if(currStateEnum == StateEnum.Attack && toStateEnum == StateEnum.Attack){
			}else if(currStateEnum == toStateEnum){
				// Reached only when a non-Attack state is repeated. Attack to Attack falls through
				// so a new swing restarts StateAttack.
				return false;
			}

			// Die to Die was already rejected above, so from Die only Idle gets past this check.
			if (currStateEnum == StateEnum.Die && toStateEnum != StateEnum.Die && toStateEnum != StateEnum.Idle) {	//如果已经是死亡状态则可以转变为的状态只有死亡和空状态
				return false;
			}

			// A false set here can still be turned back to true by the forced cases below. From
			// Stun, only WalkByAllure and Die can pass.
			switch (currStateEnum) {
			case StateEnum.Stun:		//硬直中不能更改状态
				canChange = false;
				break;
			case StateEnum.Attack:
			case StateEnum.Skill1:
			case StateEnum.Skill2:
			case StateEnum.Skill3:
				if(toStateEnum == StateEnum.WalkJoystick || toStateEnum == StateEnum.AIWalkToEnemy){		//当前处于普攻技能状态下，容许采摘能量
					canChange = false;
				}
				break;
			default:
				break;
			}

			// This runs before the forced cases, so while hasShootEffect is false even
			// WalkByAllure is rejected.
			if(!actor.hasShootEffect){									// 如果已经产生伤害特效，那么马上进入攻击动画的第二段，不管有没有播放完，或则可以被强制某些状态（如：冲撞）
				switch (toStateEnum) {						// 可以中断普通攻击状态的状态
				case StateEnum.Skill1:
				case StateEnum.Skill2:
				case StateEnum.Skill3:
				case StateEnum.Stun:
				case StateEnum.Die:
					canChange = true;
					break;
				default:
					return false;
				}
			}

			if (toStateEnum == StateEnum.WalkByAllure) {				//采摘能量
				canChange = true;
			}

			if(toStateEnum == StateEnum.Stun){							//强制被冲撞
				canChange = true;
			}

			if (toStateEnum == StateEnum.Die) {							//强制死亡
				canChange = true;
			}

			// True means the command was sent. The state itself changes later, when the RPC
			// reaches each client.
			if (canChange) {
				CallCmdChangeState (toStateEnum, time);
			}
			return canChange;
		}
		return false;
	}

	/// <summary>
	/// 改变到空状态
	/// </summary>
	[Command]
	internal void CmdChangeToIdleInState(){
		CallRpcChangeToIdleInState ();
	}

	[ClientRpc]
	private void RpcChangeToIdleInState(){
		ChangeToIdleInState ();
	}

	/// <summary>
	/// Dead actors are never moved to Idle by this path.
	/// </summary>
	internal void ChangeToIdleInState(){
		if (!actor.actorProperties.hasDie && actor.stateController.currStateEnum != StateEnum.Die) {
			ClientChangeState (StateEnum.Idle, 0);
		}
	}

	[Command]
	private void CmdChangeState (StateEnum toStateEnum, float time)
	{
		CallRpcChangeState (toStateEnum, time);
	}

	[ClientRpc]
	private void RpcChangeState (StateEnum toStateEnum, float time)
	{
		ClientChangeState (toStateEnum, time);
	}

	/// <summary>
	/// Skips every rule in ChangeState. It is reached through the RPC, RandomAnimationOffline and
	/// ChangeToIdleInState. Every enum value has a case, and each new state is cached.
	/// </summary>
	private void ClientChangeState (StateEnum toStateEnum, float time)
	{
		State state = null;
		if (states.ContainsKey (toStateEnum)) {
			state = states [toStateEnum];
		} else {
			switch (toStateEnum) {
			case StateEnum.Idle:
				state = new StateIdle (actor);
				break;
			case StateEnum.Random:
				state = new StateIdleRandom (actor);
				break;
			case StateEnum.WalkJoystick:
				state = new StateWalkJoystick (actor);
				break;
			case StateEnum.WalkByAllure:
				state = new StateWalkByAllure (actor);
				break;
			case StateEnum.Attack:
				state = new StateAttack (actor);
				break;
			case StateEnum.Skill1:
				state = new StateSkill (actor, "Skill1");
				break;
			case StateEnum.Skill2:
				state = new StateSkill (actor, "Skill2");
				break;
			case StateEnum.Skill3:
				state = new StateSkill (actor, "Skill3");
				break;
			case StateEnum.Stun:
				state = new StateStun (actor);
				break;
			case StateEnum.Die:
				state = new StateDie (actor);
				break;
			
			case StateEnum.AIWalkToEnemy:
				state = new StateAIWalkToEnemy (actor);
				break;
			case StateEnum.AIAttack:
				state = new StateAIAttack (actor);
				break;
			case StateEnum.AIHappy:
				state = new StateAIHappy (actor);
				break;

			case StateEnum.MonsterBorn:
				state = new StateMonsterBorn (actor);
				break;
			}
			states.Add (toStateEnum, state);
		}

		if (currState != null) {
			currState.Exit ();
		}
		// Updated before Enter because states read it while entering, for example StateAttack's
		// combat word choice and its attack radius.
		currStateEnum = toStateEnum;
		currState = state;
		currState.Enter (time);
	}

	/// <summary>
	/// 重生，权威玩家通过网络命令恢复到空状态
	/// </summary>
	internal void Respawn ()
	{
		// Sends the command directly and skips ChangeState, whose dead-actor rule would otherwise
		// block Idle while hasDie is still set.
		if (isAuthorityPlayer) {
			CallCmdChangeState (StateEnum.Idle, 0);
		}
	}

	/// <summary>
	/// 状态枚举
	/// </summary>
	public enum StateEnum
	{
		
		Idle,				// 空
		// 玩家状态
		WalkJoystick,
		WalkByAllure,
		Random,
		Attack,
		Skill1,
		Skill2,
		Skill3,
		Stun,
		Die,						// 死亡
		// NPC状态
		AIWalkToEnemy,
		AIAttack,
		AIHappy,
		// 怪物状态
		MonsterBorn,
	}
}
