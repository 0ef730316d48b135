/// <summary>
/// Armor buff with an empty asset path; physicalCut adds its value to armor.
/// </summary>
public class BuffEffectPDef : DeOrBuffEffect
{
    internal BuffEffectPDef(bool usePercent, float value)
    : base(string.Empty, true, usePercent, value)
    {
    }
}
