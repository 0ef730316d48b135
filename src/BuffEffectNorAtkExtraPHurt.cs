/*
 * Swaps the hit-effect prefab of a target's three attacks for one loaded prefab while the buff
 * lasts, then restores the saved prefabs when it is removed. SetInfo saves the current prefabs
 * only while none are stored yet, so a repeated SetInfo on the same instance keeps the earlier
 * saved prefabs rather than the replacement. OnRemove writes back exactly what SetInfo captured.
 */
using UnityEngine;

/// <summary>
/// 普通攻击再造成物理伤害
/// </summary>
public class BuffEffectNorAtkExtraPHurt : DeOrBuffEffect
{
    /// <summary>
    /// The target's prefabs before the swap; OnRemove writes them back onto attack1, attack2 and
    /// attack3.
    /// </summary>
    GameObject hurtEffPrefabDefault, hurtEffPrefabDefault2, hurtEffPrefabDefault3;

    internal BuffEffectNorAtkExtraPHurt(bool usePercent, float value)
        : base("Effects/BuffAndDebuff/BuffTaiShiCiGong", true, usePercent, value)
    {
    }

    internal override void SetInfo(Actor fromPlayer, ActorCombat.Combat combat, Actor toPlayer, float time)
    {
        base.SetInfo(fromPlayer, combat, toPlayer, time, true);

        //修改Effect
        if (!hurtEffPrefabDefault)
        {
            hurtEffPrefabDefault = toPlayer.actorCombat.attack1.hurtEffPrefab;
            hurtEffPrefabDefault2 = toPlayer.actorCombat.attack2.hurtEffPrefab;
            hurtEffPrefabDefault3 = toPlayer.actorCombat.attack3.hurtEffPrefab;
        }
        var newPrefab = Resources.Load<GameObject>("Effects/BuffAndDebuff/TaiShiCi_Jian_Atk_2");
        // One shared prefab goes onto all three attacks, so each hit shows the same effect while
        // the buff is active.
        toPlayer.actorCombat.attack1.hurtEffPrefab = toPlayer.actorCombat.attack2.hurtEffPrefab = toPlayer.actorCombat.attack3.hurtEffPrefab = newPrefab;
    }

    internal override void OnRemove()
    {
        base.OnRemove();

        //修改回原样
        toPlayer.actorCombat.attack1.hurtEffPrefab = hurtEffPrefabDefault;
        toPlayer.actorCombat.attack2.hurtEffPrefab = hurtEffPrefabDefault2;
        toPlayer.actorCombat.attack3.hurtEffPrefab = hurtEffPrefabDefault3;
    }
}
