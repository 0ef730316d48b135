/// <summary>
/// 医疗效果
/// </summary>
public class BuffEffectMedical : DeOrBuffEffect
{
    internal BuffEffectMedical(bool usePercent, float value)
            : base("Effects/BuffAndDebuff/BuffMedical", true, usePercent, value)
    {
    }

    /// <summary>
    /// Heals once, at setup rather than per frame: value percent of max HP and of max MP.
    /// PlayerProperties applies these only on the owning client.
    /// </summary>
    internal override void SetInfo(Actor fromPlayer, ActorCombat.Combat combat, Actor toPlayer, float time)
    {
        base.SetInfo(fromPlayer, combat, toPlayer, time, false);

        toPlayer.actorProperties.AddHPPercent(value);
        toPlayer.actorProperties.AddMPPercent(value);
    }
}
