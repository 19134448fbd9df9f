// Stand-in for DOTween (DG.Tweening): the DOTween/DOVirtual entry points and the tween settings and control extensions.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static bool useSafeMode = true;
        /// <summary>
        /// Never read in this stub, where tweens step by Time.deltaTime or unscaledDeltaTime. In
        /// DOTween it makes normal and late tweens use Time.smoothDeltaTime.
        /// </summary>
        public static bool useSmoothDeltaTime;

        // Top-level tweens (tweens nested in a sequence are driven by it).
        internal static readonly List<Tween> tweens = new List<Tween>();

        /// <summary>
        /// Does nothing in this stub, where ticking starts with the first Register. DOTween's Init
        /// sets up its manager and settings and returns an init object.
        /// </summary>
        public static void Init() { }

        internal static T Register<T>(T t) where T : Tween
        {
            UnityHost.Ticked -= Update;
            UnityHost.Ticked += Update;
            tweens.Add(t);
            return t;
        }

        private static void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || !t.playing) continue;
                if (useSafeMode && t.target is UnityEngine.Object o && o == null)
                {
                    t.Kill(false);
                    continue;
                }
                double dt = t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
                try
                {
                    t.Goto(t.position + dt);
                }
                catch (Exception e) when (useSafeMode)
                {
                    t.Kill(false);
                    UnityHost.Report(e);
                }
            }
        }

        public static Sequence Sequence() => Register(new Sequence());

        internal static TweenerCore<T1, T2, TP> Make<T1, T2, TP>(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T1, T2, float, T1> calc) where TP : struct
        {
            return Register(new TweenerCore<T1, T2, TP> { getter = getter, setter = setter, endValue = endValue, duration = duration, calc = calc });
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Make<float, float, FloatOptions>(getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f);

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
            => Make<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration, Vector2.LerpUnclamped);

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => Make<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, Vector3.LerpUnclamped);

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
            => Make<Color, Color, ColorOptions>(getter, setter, endValue, duration, Color.LerpUnclamped);

        // Virtual form: tweens a value from startValue to endValue, handing each step to setter.
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
            => To(() => startValue, setter, endValue, duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> Punch(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 direction, float duration, int vibrato = 10, float elasticity = 1)
        {
            var t = Make<Vector3, Vector3, VectorOptions>(getter, setter, direction, duration, (s, p, f) => s + PunchOffset(p, f, vibrato, elasticity));
            t.ease = Ease.Linear;
            return t;
        }

        /// <summary>
        /// This stub matches only a tween's target. DOTween's Kill also kills tweens whose id
        /// equals the argument.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                if (t.target == null || !t.target.Equals(targetOrId)) continue;
                t.Kill(complete);
                n++;
            }
            return n;
        }

        public static int KillAll(bool complete = false)
        {
            var all = tweens.ToArray();
            foreach (var t in all) t.Kill(complete);
            return all.Length;
        }

        // Punch: out along the punch vector and back, oscillating with shrinking swings, at rest again at the end.
        internal static Vector3 PunchOffset(Vector3 punch, float f, int vibrato, float elasticity)
        {
            if (f <= 0f || f >= 1f) return Vector3.zero;
            float osc = (float)Math.Sin(f * Math.PI * (vibrato + 1));
            if (osc < 0f) osc *= elasticity;
            return punch * (osc * (1f - f));
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var s = DOTween.Sequence().AppendInterval(delay);
            s.onComplete = callback;
            s.isIndependentUpdate = ignoreTimeScale;
            return s;
        }

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
            => DOTween.To(x => onVirtualUpdate(x), from, to, duration);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null)
            {
                t.ease = ease;
                t.easeCurve = null;
            }
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t != null) t.easeCurve = animCurve;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null) t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t == null) return t;
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null) t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        // Every update type is run from the frame's Ticked step (after Update); only the time source differs.
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
            => t.SetUpdate(isIndependentUpdate);

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t) => s?.Add(s.duration, t);

        public static Sequence Join(this Sequence s, Tween t) => s?.Add(s.lastInsert, t);

        public static Sequence Insert(this Sequence s, float atPosition, Tween t) => s?.Add(atPosition, t);

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
            => s?.Add(s.duration, new Sequence { onComplete = callback });

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s == null) return s;
            s.lastInsert = s.duration;
            s.duration += interval;
            return s;
        }

        public static Sequence PrependInterval(this Sequence s, float interval)
        {
            if (s == null) return s;
            for (int i = 0; i < s.items.Count; i++)
                s.items[i] = new KeyValuePair<float, Tween>(s.items[i].Key + interval, s.items[i].Value);
            s.lastInsert += interval;
            s.duration += interval;
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static void Complete(this Tween t)
        {
            if (t != null && t.active && t.loops >= 0) t.Goto(t.Total);
        }

        public static void Kill(this Tween t, bool complete = false) => t?.Kill(complete);

        public static bool IsActive(this Tween t) => t != null && t.active;

        public static bool IsPlaying(this Tween t) => t != null && t.active && t.playing;

        public static bool IsInitialized(this Tween t) => t != null && t.active && t.started;

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active) t.playing = true;
            return t;
        }

        public static float Duration(this Tween t, bool includeLoops = true)
            => t == null ? 0f : includeLoops ? (t.loops < 0 ? float.PositiveInfinity : t.duration * t.loops) : t.duration;
    }
}
