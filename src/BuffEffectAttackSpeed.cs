/// <summary>
/// 攻速提升
/// </summary>
public class BuffEffectAttackSpeed : DeOrBuffEffect
{
    /// <summary>
    /// Passes the base a fixed effect path and true, and forwards usePercent and value unchanged.
    /// </summary>
    internal BuffEffectAttackSpeed(bool usePercent, float value)
            : base("Effects/BuffAndDebuff/BuffAttackSpeed", true, usePercent, value)
    {
    }
}
