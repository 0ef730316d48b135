using UnityEngine;

/// <summary>
/// 状态基类．
/// 由StateController专用，请将其他State类都继承自本类
/// </summary>
class State
{
	protected Actor actor;                          //当前控制的演员
	protected float time;
	protected bool isAuthorityPlayer;			    //本机玩家是否是权威玩家

	/// <summary>
	/// 构造函数
	/// </summary>
	/// <param name="actor">控制者</param>
	internal State (Actor actor)
	{
		this.actor = actor;

		if(actor.GetType() == typeof(Player)){
			isAuthorityPlayer = actor.isLocalPlayer;
		}else if(actor.GetType() == typeof(Monster)){
			isAuthorityPlayer = actor.isServer;
		}
	}

	/// <summary>
	/// 设置动画播放
	/// </summary>
	/// <param name="clipName">动画名称</param>
	/// <param name="time">过度时间</param>
	protected void AnimCrossFade (string clipName, float time)
	{
		if (time <= 0) {
			actor.animator.Play (clipName);
		} else {
			actor.animator.CrossFade (clipName, time);
		}
	}

	/// <summary>
	/// 改变到空状态
	/// </summary>
	/// <param name="useCmd">是否通过网络命令去改变</param>
	protected void ChangeToIdleInState(bool useCmd){
		if (useCmd) {
			actor.stateController.CallCmdChangeToIdleInState ();
		} else {
			actor.stateController.ChangeToIdleInState ();
		} 
	}

	/// <summary>
	/// 状态运行
	/// </summary>
	internal virtual void Update ()
	{
	}

	/// <summary>
	/// 状态开始，必须使用此方法初始化状态数据而不是在构造函数中进行
	/// </summary>
	internal virtual void Enter (float time)
	{
		this.time = time;
	}

	/// <summary>
	/// 状态退出，请将此状态的收尾工作放在此方法中执行
	/// </summary>
	internal virtual void Exit ()
	{
	}
}
