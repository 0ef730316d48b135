/*
 * Turns a skill's raw buff and debuff rows into one DeOrBuff. For each row, the isBuff flag and
 * effectIndex pick an effect class, and rows that map to no class are dropped. The remaining
 * effects share the skill's dbuffEffectTime duration. Returns null when the skill has no rows or
 * when none of its rows map to an effect.
 */
using UnityEngine;
using System.Collections.Generic;
using SoltaRen;

public static class DeOrBuffBuilder
{
    /// <summary>
    /// Example: rows (buff, 1), (debuff, 0) and (debuff, 4) give a DeOrBuff holding
    /// BuffEffectMoveSpeed and DebuffEffectStun; (debuff, 0) maps to null and is skipped.
    /// </summary>
    internal static DeOrBuff DeOrBuffFromSkill(HeroSkill skill)
    {
        var rawDatas = skill.dbuffRawDatas;
        if (rawDatas == null)
        {
            return null;
        }
        List<DeOrBuffEffect> list = new List<DeOrBuffEffect>();
        for (int i = 0; i < rawDatas.Length; i++)
        {
            var result = dbEffectWithIndex(rawDatas[i]);
            if (result != null)
            {
                list.Add(result);
            }
        }
        if (list.Count == 0)
        {
            return null;
        }
        return new DeOrBuff(list.ToArray(), skill.dbuffEffectTime);
    }

    /// <summary>
    /// Returns null for any index outside 0 to 5, and for debuff indices 0 and 1.
    /// </summary>
    private static DeOrBuffEffect dbEffectWithIndex(HeroSkill.DeOrBuffRawData rawData)
    {
        DeOrBuffEffect result = null;
        if (rawData.isBuff)
        {
            switch (rawData.effectIndex)
            {
                case 0:
                    result = new BuffEffectAttackSpeed(rawData.numberIsPercentage, rawData.effectValue);
                    break;
                case 1:
                    result = new BuffEffectMoveSpeed(rawData.numberIsPercentage, rawData.effectValue);
                    break;
                case 2:
                    result = new BuffEffectPDef(rawData.numberIsPercentage, rawData.effectValue);
                    break;
                case 3:
                    result = new BuffEffectMDef(rawData.numberIsPercentage, rawData.effectValue);
                    break;
                case 4:
                    // Takes neither numberIsPercentage nor effectValue.
                    result = new BuffEffectIgnoreNorAtk();
                    break;
                case 5:
                    result = new BuffEffectNorAtkExtraPHurt(rawData.numberIsPercentage, rawData.effectValue);
                    break;
            }
        }
        else
        {
            switch (rawData.effectIndex)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    result = new DebuffEffectMoveSpeed(rawData.numberIsPercentage, rawData.effectValue);
                    break;
                case 3:
                    // Takes neither numberIsPercentage nor effectValue.
                    result = new DebuffEffectAllure();
                    break;
                case 4:
                    // Both stun effects take only effectValue and ignore the percentage flag.
                    result = new DebuffEffectStun(rawData.effectValue);
                    break;
                case 5:
                    result = new DebuffEffectStunOnRemove(rawData.effectValue);
                    break;

            }
        }
        return result;
    }
}
