/// <summary>
/// 免疫普通攻击
/// </summary>
public class BuffEffectIgnoreNorAtk : DeOrBuffEffect
{
    /// <summary>
    /// Passes usePercent false and value 0, because this effect carries no amount.
    /// </summary>
    internal BuffEffectIgnoreNorAtk()
        : base("Effects/BuffAndDebuff/BuffIgnoreNorAtk", true, false, 0)
    {
    }
}
