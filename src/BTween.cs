/*
 * Small frame-driven tweens for UI and scene transforms: scale, alpha of every Graphic under a
 * transform, local rotation, anchored position, shake and a parabolic flight. Each call either
 * sets the end value at once (no time) or runs over time on a BTween component added to the
 * target, eased and with an optional completion callback. A new tween of one kind on a target
 * replaces the running one of that kind.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One component per target holds the state of all six tween kinds. The static methods add it on
/// first use and start their coroutines on it.
/// </summary>
public class BTween : MonoBehaviour
{
    public enum EaseType
    {
        Linear,
        ExpoEaseIn,
        ExpoEaseOut,
        ExpoEaseInOut,
        BackEaseIn,
        BackEaseOut,
        BackEaseInOut,
        BounceEaseOut
    }

    /// <summary>
    /// The kind numbers index the versions and running arrays, which therefore have six entries.
    /// </summary>
    private const int kScale = 0, kAlpha = 1, kRotate = 2, kMove = 3, kShake = 4, kParabola = 5;

    //每种补间的版本号，新补间开始时旧的停止
    private int[] versions = new int[6];
    /// <summary>
    /// True from a tween's start until it finishes normally. A stopped shake leaves it true, which
    /// Shake uses to know the position may still be offset.
    /// </summary>
    private bool[] running = new bool[6];
    //抖动前的位置
    private Vector3 shakeOrigin;

    // ==================Scale===================
    public static void Scale(Transform trans, Vector3 scale)
    {
        // Bumping the version makes a running scale tween quit at its next check. It then applies
        // no end value and calls no callback.
        Stop(trans, kScale);
        trans.localScale = scale;
    }

    public static void Scale(Transform trans, Vector3 scale, float time)
    {
        Scale(trans, scale, time, EaseType.Linear, null);
    }

    public static void Scale(Transform trans, Vector3 scale, float time, EaseType easeType)
    {
        Scale(trans, scale, time, easeType, null);
    }

    public static void Scale(Transform trans, Vector3 scale, float time, Delegate0 onComplete)
    {
        Scale(trans, scale, time, EaseType.Linear, onComplete);
    }

    public static void Scale(Transform trans, Vector3 scale, float time, EaseType easeType, Delegate0 onComplete)
    {
        Vector3 from = trans.localScale;
        // The start is taken at call time. Scaling from 1 to 3, an eased progress of 0.5 gives 2.
        Run(trans, kScale, time, easeType, onComplete, t => trans.localScale = from + (scale - from) * t);
    }

    // ==================Alpha===================
    public static void Alpha(Transform trans, float alpha)
    {
        Stop(trans, kAlpha);
        // The true argument includes inactive children, so graphics hidden now also get the alpha.
        foreach (Graphic graphic in trans.GetComponentsInChildren<Graphic>(true))
        {
            SetAlpha(graphic, alpha);
        }
    }

    public static void Alpha(Transform trans, float alpha, float time)
    {
        Alpha(trans, alpha, time, EaseType.Linear, null);
    }

    public static void Alpha(Transform trans, float alpha, float time, EaseType easeType)
    {
        Alpha(trans, alpha, time, easeType, null);
    }

    public static void Alpha(Transform trans, float alpha, float time, Delegate0 onComplete)
    {
        Alpha(trans, alpha, time, EaseType.Linear, onComplete);
    }

    public static void Alpha(Transform trans, float alpha, float time, EaseType easeType, Delegate0 onComplete)
    {
        // The graphics are collected once, at start. Ones added later are not faded, and ones
        // destroyed meanwhile are skipped by the check inside the loop.
        Graphic[] graphics = trans.GetComponentsInChildren<Graphic>(true);
        float[] from = new float[graphics.Length];
        for (int i = 0; i < graphics.Length; i++)
        {
            from[i] = graphics[i].color.a;
        }
        Run(trans, kAlpha, time, easeType, onComplete, t =>
        {
            for (int i = 0; i < graphics.Length; i++)
            {
                if (graphics[i])
                {
                    SetAlpha(graphics[i], from[i] + (alpha - from[i]) * t);
                }
            }
        });
    }

    private static void SetAlpha(Graphic graphic, float alpha)
    {
        Color color = graphic.color;
        color.a = alpha;
        graphic.color = color;
    }

    // ==================Rotate===================
    public static void Rotate(Transform trans, Vector3 eulerAngles, float time, bool world)
    {
        // Euler angles are interpolated component by component with no wrap at 360. So 350 to 10
        // turns 340 degrees back through 180.
        Vector3 from = world ? trans.eulerAngles : trans.localEulerAngles;
        Run(trans, kRotate, time, EaseType.Linear, null, t =>
        {
            Vector3 euler = from + (eulerAngles - from) * t;
            if (world)
                trans.eulerAngles = euler;
            else
                trans.localEulerAngles = euler;
        });
    }

    // ==================MoveUIAnchored===================
    public static void MoveUIAnchored(RectTransform trans, Vector2 pos)
    {
        Stop(trans, kMove);
        trans.anchoredPosition = pos;
    }

    public static void MoveUIAnchored(RectTransform trans, Vector2 pos, float time, EaseType easeType)
    {
        Vector2 from = trans.anchoredPosition;
        Run(trans, kMove, time, easeType, null, t => trans.anchoredPosition = from + (pos - from) * t);
    }

    // ==================Shake===================
    //在原位置附近随机抖动，幅度逐渐减小，结束时回到原位置
    public static void Shake(Transform trans, float strength, float time)
    {
        // If an earlier shake had not finished, the object is first put back at that shake's
        // origin. The new shake then does not take an offset position as its own origin.
        BTween tween = Stop(trans, kShake);
        if (tween && tween.running[kShake])
        {
            trans.localPosition = tween.shakeOrigin;
        }
        Vector3 origin = trans.localPosition;
        tween = Run(trans, kShake, time, EaseType.Linear, null, t =>
        {
            // The range shrinks linearly: strength 10 gives plus or minus 5 halfway. The final
            // call with t = 1 gives range 0 and sets the origin exactly.
            float range = strength * (1 - t);
            trans.localPosition = origin + new Vector3(Random.Range(-range, range), Random.Range(-range, range), 0);
        });
        tween.shakeOrigin = origin;
    }

    // ==================Parabola===================
    //从当前位置沿抛物线飞到dst，最高点比直线高height
    public static void Parabola(Transform trans, Vector3 dst, float time, float height, bool lookForward, bool local, float delay, Delegate0 onComplete)
    {
        Vector3 from = local ? trans.localPosition : trans.position;
        Vector3 last = from;
        Run(trans, kParabola, time, delay, EaseType.Linear, onComplete, t =>
        {
            // The lift 4*height*t*(1-t) is 0 at both ends. It reaches height at t = 0.5, since
            // 4*0.5*0.5 = 1.
            Vector3 pos = from + (dst - from) * t + Vector3.up * (4 * height * t * (1 - t));
            if (local)
                trans.localPosition = pos;
            else
                trans.position = pos;
            // A zero step is skipped, since LookRotation needs a non-zero direction. In local mode
            // the step is turned into a world direction through the parent before the world
            // rotation is set.
            if (lookForward && pos != last)
            {
                trans.rotation = Quaternion.LookRotation(local && trans.parent ? trans.parent.TransformDirection(pos - last) : pos - last);
            }
            last = pos;
        });
    }

    // ==================Running===================
    private static BTween Stop(Transform trans, int kind)
    {
        BTween tween = trans.GetComponent<BTween>();
        if (tween)
        {
            tween.versions[kind]++;
        }
        return tween;
    }

    private static BTween Run(Transform trans, int kind, float time, EaseType easeType, Delegate0 onComplete, System.Action<float> apply)
    {
        return Run(trans, kind, time, 0f, easeType, onComplete, apply);
    }

    private static BTween Run(Transform trans, int kind, float time, float delay, EaseType easeType, Delegate0 onComplete, System.Action<float> apply)
    {
        // Taking a new version number makes any earlier coroutine of the same kind stop at its
        // next check.
        BTween tween = trans.GetComponent<BTween>();
        if (!tween)
        {
            tween = trans.gameObject.AddComponent<BTween>();
        }
        int version = ++tween.versions[kind];
        tween.running[kind] = true;
        tween.StartCoroutine(tween.Play(kind, version, time, delay, easeType, onComplete, apply));
        return tween;
    }

    private IEnumerator Play(int kind, int version, float time, float delay, EaseType easeType, Delegate0 onComplete, System.Action<float> apply)
    {
        // The delay passes before the first apply, so the target keeps its current value until
        // then.
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        float elapsed = 0;
        // A time of zero or less skips the loop, so the end value is set at once. Elapsed grows
        // after each yield, so the first apply uses progress 0.
        while (elapsed < time)
        {
            if (versions[kind] != version)
            {
                yield break;
            }
            // The Back easings leave 0..1, so the target overshoots before settling.
            apply(Ease(easeType, elapsed / time));
            yield return null;
            elapsed += Time.deltaTime;
        }
        // Checked again after the loop, because a newer tween may have started during the last
        // frame. In that case this one sets no end value and calls no callback.
        if (versions[kind] != version)
        {
            yield break;
        }
        // The last apply uses exactly 1, so the target ends on its end value whatever the frame
        // timing.
        apply(1);
        running[kind] = false;
        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Maps progress 0..1 to eased progress, with 0 at 0 and 1 at 1. The Back kinds overshoot: for
    /// example, BackEaseOut at 0.5 gives about 1.088.
    /// </summary>
    private static float Ease(EaseType easeType, float t)
    {
        const float s = 1.70158f;
        const float s2 = s * 1.525f;
        switch (easeType)
        {
            case EaseType.ExpoEaseIn:
                // Pow(2, -10) is about 0.001 at t = 0, so the ends are pinned to give exactly 0
                // and 1.
                return t <= 0 ? 0 : Mathf.Pow(2, 10 * (t - 1));
            case EaseType.ExpoEaseOut:
                return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
            case EaseType.ExpoEaseInOut:
                if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
                return t < 0.5f ? 0.5f * Mathf.Pow(2, 20 * t - 10) : 1 - 0.5f * Mathf.Pow(2, -20 * t + 10);
            case EaseType.BackEaseIn:
                return t * t * ((s + 1) * t - s);
            case EaseType.BackEaseOut:
                t -= 1;
                return t * t * ((s + 1) * t + s) + 1;
            case EaseType.BackEaseInOut:
                t *= 2;
                if (t < 1) return 0.5f * t * t * ((s2 + 1) * t - s2);
                t -= 2;
                return 0.5f * (t * t * ((s2 + 1) * t + s2) + 2);
            case EaseType.BounceEaseOut:
                // Four parabolic arcs join at 1/2.75, 2/2.75 and 2.5/2.75. The first reaches 1 at
                // its end, since 7.5625 times (1/2.75) squared is 1.
                if (t < 1 / 2.75f) return 7.5625f * t * t;
                if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                t -= 2.625f / 2.75f;
                return 7.5625f * t * t + 0.984375f;
            default:
                return t;
        }
    }
}
