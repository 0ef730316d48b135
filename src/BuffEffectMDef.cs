/// <summary>
/// 魔免提升
/// </summary>
public class BuffEffectMDef : DeOrBuffEffect
{
    /// <summary>
    /// magicalCut adds value to magic resistance, or value percent of base resistance when
    /// usePercent.
    /// </summary>
    internal BuffEffectMDef(bool usePercent, float value)
        : base("Effects/BuffAndDebuff/BuffCaoCaoSkill3", true, usePercent, value)
    {
    }

    internal override void SetInfo(Actor fromPlayer, ActorCombat.Combat combat, Actor toPlayer, float time)
    {
        // Forwards true as the extra flag, where BuffEffectMedical forwards false.
        base.SetInfo(fromPlayer, combat, toPlayer, time, true);
    }
}
