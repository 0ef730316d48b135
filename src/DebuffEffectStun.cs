/// <summary>
/// 眩晕
/// </summary>
public class DebuffEffectStun : DeOrBuffEffect
{

	#region Public

	internal DebuffEffectStun(float time)
		: base("Effects/BuffAndDebuff/DebuffStun", false, false, 0)
	{
		// SetInfo later overwrites this with the duration it is given.
		this.time = time;
	}

	internal override void SetInfo(Actor fromPlayer, ActorCombat.Combat combat, Actor toPlayer, float time)
	{
		base.SetInfo(fromPlayer, combat, toPlayer, time);
		// The stun itself goes through Actor.Stun; the icon is shown only if the target has a head
		// bar.
		toPlayer.Stun(time);

		if (toPlayer.playerHeadBar)
		{
			toPlayer.playerHeadBar.SetDebuffTime("Prefabs/UI/Icon_buff/pic_buff_03", time);
		}
	}

	#endregion

}
