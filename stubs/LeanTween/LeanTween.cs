/*
 * Stand-in for the LeanTween tween library: scale, local moves, alpha and delayed calls, each
 * moving its value from the current one to the target over its time as the host's frames pass
 * (linear easing), then running its onComplete. cancel drops an object's tweens without
 * completing them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { easeOutQuad, easeInCubic, easeOutCubic, easeInElastic, easeOutElastic, easeSpring }

public class LTDescr
{
    internal GameObject m_target;
    internal float m_time;
    internal float m_passed;
    internal Action<float> m_apply;
    internal Action m_onComplete;
    internal bool m_cancelled;

    public LTDescr setOnComplete(Action onComplete)
    {
        m_onComplete = onComplete;
        return this;
    }

    /// <summary>
    /// The ease is ignored, so every tween here stays linear, unlike LeanTween, which shapes the
    /// motion by the chosen curve.
    /// </summary>
    public LTDescr setEase(LeanTweenType ease) { return this; }
}

public static class LeanTween
{
    static readonly List<LTDescr> s_tweens = new List<LTDescr>();

    public static LTDescr scale(GameObject target, Vector3 to, float time)
    {
        Vector3 from = target.transform.localScale;
        return Add(target, time, r => target.transform.localScale = from + (to - from) * r);
    }

    public static LTDescr moveLocalX(GameObject target, float to, float time)
    {
        float from = target.transform.localPosition.x;
        return Add(target, time, r => { Vector3 p = target.transform.localPosition; p.x = Mathf.Lerp(from, to, r); target.transform.localPosition = p; });
    }

    public static LTDescr moveLocalY(GameObject target, float to, float time)
    {
        float from = target.transform.localPosition.y;
        return Add(target, time, r => { Vector3 p = target.transform.localPosition; p.y = Mathf.Lerp(from, to, r); target.transform.localPosition = p; });
    }

    /// <summary>The SpriteRenderer's colour alpha, or else the Renderer's material colour alpha.</summary>
    public static LTDescr alpha(GameObject target, float to, float time)
    {
        SpriteRenderer sprite = target.GetComponent<SpriteRenderer>();
        Renderer renderer = target.GetComponent<Renderer>();
        float from = sprite != null ? sprite.color.a : renderer != null ? renderer.material.color.a : to;
        return Add(target, time, r =>
        {
            float a = Mathf.Lerp(from, to, r);
            if (sprite != null) { sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, a); }
            else if (renderer != null) { Color c = renderer.material.color; c.a = a; renderer.material.color = c; }
        });
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return Add(null, delayTime, null).setOnComplete(callback);
    }

    public static void cancel(GameObject target)
    {
        foreach (LTDescr tween in s_tweens)
        {
            if (tween.m_target is not null && ReferenceEquals(tween.m_target, target)) { tween.m_cancelled = true; }
        }
        s_tweens.RemoveAll(t => t.m_cancelled);
    }

    static LTDescr Add(GameObject target, float time, Action<float> apply)
    {
        LTDescr tween = new LTDescr { m_target = target, m_time = time, m_apply = apply };
        s_tweens.Add(tween);
        return tween;
    }

    /// <summary>Host: advances every tween by the frame's time.</summary>
    internal static void Update(float dt)
    {
        foreach (LTDescr tween in s_tweens.ToArray())
        {
            if (tween.m_cancelled) { continue; }
            if (tween.m_target is not null && tween.m_target == null) { tween.m_cancelled = true; continue; }
            tween.m_passed += dt;
            float ratio = tween.m_time <= 0 ? 1 : Math.Min(1, tween.m_passed / tween.m_time);
            tween.m_apply?.Invoke(ratio);
            if (ratio >= 1)
            {
                tween.m_cancelled = true;
                s_tweens.Remove(tween);
                try { tween.m_onComplete?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            }
        }
        s_tweens.RemoveAll(t => t.m_cancelled);
    }

    internal static void Clear() { s_tweens.Clear(); }
}
