// Stand-in for DOTween (DG.Tweening): tweens, tweeners and sequences, advanced every frame from UnityEngine.UnityHost.Ticked.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal DOGetter<T1> getter;
        internal DOSetter<T1> setter;
        internal T1 startValue;
        internal T2 endValue;
        internal Func<T1, T2, float, T1> calc;

        internal override void Startup() => startValue = getter();

        internal override void Apply(float eased, int loop) => setter(calc(startValue, endValue, eased));
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    /// <summary>
    /// Unlike DOTween's Ease, this one has no Flash, InFlash, OutFlash or InOutFlash values and no
    /// internal values.
    /// </summary>
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce
    }

    /// <summary>
    /// DOTween's LoopType also has Incremental and its UpdateType also has Fixed and Manual.
    /// RotateMode here keeps only Fast of DOTween's four modes.
    /// </summary>
    public enum LoopType { Restart, Yoyo }
    public enum UpdateType { Normal, Late }
    public enum RotateMode { Fast }

    public abstract class Tween
    {
        internal object target;
        internal float delay, duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve easeCurve;
        internal bool isIndependentUpdate, active = true, playing = true, started, completed;
        internal Sequence parent;
        internal double position;
        internal TweenCallback onStart, onComplete;

        // Delay plus every loop (an endless tween counts one loop inside a sequence).
        internal float FullDuration => delay + duration * Math.Max(loops, 1);

        internal double Total => loops < 0 ? double.PositiveInfinity : delay + (double)duration * loops;

        internal virtual void Startup() { }

        internal abstract void Apply(float eased, int loop);

        // Moves the tween to raw position p (delay included): starts it, renders it, completes it.
        internal void Goto(double p)
        {
            double total = Total;
            if (p >= total - 1e-5) p = total;
            if (p < 0) p = 0;
            if (started && p == position) return;
            position = p;
            if (!started)
            {
                if (p < delay) return;
                started = true;
                Startup();
                onStart?.Invoke();
            }
            double t = Math.Max(0, p - delay);
            int loop = 0;
            float frac = 1f;
            if (p >= total) loop = Math.Max(loops, 1) - 1;
            else if (duration > 0)
            {
                loop = (int)(t / duration);
                frac = (float)((t - loop * (double)duration) / duration);
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) frac = 1f - frac;
            Apply(EaseMath.Evaluate(ease, easeCurve, frac), loop);
            if (p < total)
            {
                completed = false;
                return;
            }
            if (completed) return;
            completed = true;
            if (parent == null) playing = false;
            onComplete?.Invoke();
            if (parent == null) Kill(false);
        }

        internal void Kill(bool complete)
        {
            if (!active) return;
            if (complete && loops >= 0) Goto(Total);
            active = false;
            playing = false;
            DOTween.tweens.Remove(this);
            if (this is Sequence s) foreach (var it in s.items) it.Value.Kill(false);
        }
    }

    public abstract class Tweener : Tween { }

    public sealed class Sequence : Tween
    {
        internal readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
        internal float lastInsert;
        private double lastLocal;
        private int lastLoop;

        internal Sequence() => ease = Ease.Linear;

        internal Sequence Add(float at, Tween t)
        {
            if (t == null || !t.active || t.parent != null) return this;
            DOTween.tweens.Remove(t);
            t.parent = this;
            if (t.loops < 0) t.loops = 1;
            items.Add(new KeyValuePair<float, Tween>(at, t));
            lastInsert = at;
            duration = Math.Max(duration, at + t.FullDuration);
            return this;
        }

        internal override void Apply(float eased, int loop)
        {
            double local = eased * (double)duration;
            if (loop != lastLoop && loopType == LoopType.Restart)
            {
                for (int i = items.Count - 1; i >= 0; i--)
                    if (items[i].Value.started) items[i].Value.Goto(0);
                lastLocal = 0;
            }
            lastLoop = loop;
            if (local < lastLocal)
            {
                for (int i = items.Count - 1; i >= 0; i--)
                    if (items[i].Value.started) items[i].Value.Goto(local - items[i].Key);
            }
            else
            {
                foreach (var it in items)
                    if (local >= it.Key || it.Value.started) it.Value.Goto(local - it.Key);
            }
            lastLocal = local;
        }
    }

    internal static class EaseMath
    {
        internal static float Evaluate(Ease ease, AnimationCurve curve, float t)
        {
            if (curve != null) return curve.Evaluate(t);
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            if (ease <= Ease.Linear) return t;
            int family = (ease - Ease.InSine) / 3, kind = (ease - Ease.InSine) % 3;
            if (kind == 0) return In(family, t);
            if (kind == 1) return 1f - In(family, 1f - t);
            return t < 0.5f ? In(family, 2f * t) / 2f : 1f - In(family, 2f - 2f * t) / 2f;
        }

        // The "In" curve of each family, in Ease order: Sine, Quad, Cubic, Quart, Quint, Expo, Circ, Elastic, Back, Bounce.
        private static float In(int family, float t)
        {
            switch (family)
            {
                case 0: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case 5: return (float)Math.Pow(2, 10 * (t - 1));
                case 6: return 1f - (float)Math.Sqrt(1 - t * t);
                case 7: return -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1.075) * 2 * Math.PI / 0.3));
                case 8: return t * t * (2.70158f * t - 1.70158f);
                case 9: return 1f - OutBounce(1f - t);
                default: return (float)Math.Pow(t, family + 1);
            }
        }

        private static float OutBounce(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
            if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
            return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
        }
    }
}
