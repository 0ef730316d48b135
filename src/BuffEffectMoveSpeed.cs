/// <summary>
/// Buff移动速度
/// </summary>
public class BuffEffectMoveSpeed : DeOrBuffEffect
{
    /// <summary>
    /// MoveSpeed adds value, or value times the scaled base speed when usePercent.
    /// </summary>
    internal BuffEffectMoveSpeed(bool usePercent, float value)
            : base("Effects/BuffAndDebuff/BuffMoveSpeed", true, usePercent, value)
    {
    }
}
