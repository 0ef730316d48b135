/// <summary>
/// 攻击加速
/// </summary>
public class DebuffEffectAttackSpeed : DeOrBuffEffect
{

	#region Public

	/// <summary>
	/// The empty path means no particle spawns, so the head bar icon alone shows the effect;
	/// usePercent and value are only stored.
	/// </summary>
	internal DebuffEffectAttackSpeed(bool usePercent, float value)
		: base(string.Empty, false, usePercent, value)
	{
		
	}

	internal override void SetInfo(Actor fromPlayer, ActorCombat.Combat combat, Actor toPlayer, float time)
	{
		base.SetInfo(fromPlayer, combat, toPlayer, time);
		toPlayer.playerHeadBar.SetDebuffTime("Prefabs/UI/Icon_buff/pic_buff_02", time);
	}

	#endregion

}
