/*
 * Groups a set of buff or debuff effects under one shared timer. SetInfo records the source,
 * combat and target, and passes them plus the duration to each non-null effect. Update, run once
 * per frame, ticks every effect and counts the duration down, setting canRemove when it reaches
 * zero. OnRemove then lets each effect undo its changes.
 */
using UnityEngine;
using SoltaRen;

/// <summary>
/// Buff或者Debuff
/// </summary>
public class DeOrBuff
{
    /// <summary>
    /// Remaining seconds. A value of zero or less at construction never expires, since Update
    /// counts down only while it is positive.
    /// </summary>
    private float time;
    protected Actor fromPlayer;
    protected Actor toPlayer;
    protected ActorCombat.Combat combat;

    /// <summary>
    /// Set by Update when the timer runs out; the code that holds the buff reads it to decide
    /// removal.
    /// </summary>
    internal bool canRemove;
    internal DeOrBuffEffect[] effects;

    internal DeOrBuff(DeOrBuffEffect[] effects, float time)
    {
        this.effects = effects;
        this.time = time;
    }

    internal void SetInfo(Actor fromPlayer, ActorCombat.Combat combat, Actor toPlayer)
    {
        this.fromPlayer = fromPlayer;
        this.combat = combat;
        this.toPlayer = toPlayer;
        if (effects != null)
        {
            for (int i = 0; i < effects.Length; i++)
            {
                var effect = effects[i];
                if (effect != null)
                {
                    effect.SetInfo(fromPlayer, combat, toPlayer, time);
                }
            }
        }
    }

    internal virtual void Update()
    {
        if (effects != null)
        {
            for (int i = 0; i < effects.Length; i++)
            {
                var effect = effects[i];
                if (effect != null)
                {
                    effect.Update();
                }
            }
        }
        if (time > 0)
        {
            time -= Time.deltaTime;
            if (time <= 0)
            {
                canRemove = true;
            }
        }
    }

    internal virtual void OnRemove()
    {
        for (int i = 0; i < effects.Length; i++)
        {
            effects[i].OnRemove();
        }
    }

    /// <summary>
    /// Judged by the first effect alone; false when the array or its first entry is null.
    /// </summary>
    internal bool isBuff
    {
        get
        {
            if (effects == null || effects[0] == null)
            {
                return false;
            }
            return effects[0].isBuff;
        }
    }
}
