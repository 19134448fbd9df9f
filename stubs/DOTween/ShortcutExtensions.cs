// Stand-in for DOTween (DG.Tweening): the shortcut tweens on Unity components (transforms, UI, lights).
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static readonly System.Random random = new System.Random();

        private static TweenerCore<float, float, FloatOptions> Float(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            var t = DOTween.To(getter, setter, endValue, duration);
            t.target = target;
            return t;
        }

        private static TweenerCore<Vector3, Vector3, VectorOptions> Vec3(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, bool snapping = false)
        {
            var t = DOTween.To(getter, snapping ? x => setter(Snap(x)) : setter, endValue, duration);
            t.target = target;
            return t;
        }

        private static Vector3 Snap(Vector3 v) => new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        // Transform
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Vec3(target, () => target.position, x => target.position = x, endValue, duration, snapping);

        // One-axis tweens change only their axis, so other tweens may move the other axes meanwhile.
        public static TweenerCore<float, float, FloatOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => Float(target, () => target.position.x, x =>
            {
                Vector3 p = target.position;
                p.x = snapping ? (float)Math.Round(x) : x;
                target.position = p;
            }, endValue, duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Vec3(target, () => target.localPosition, x => target.localPosition = x, endValue, duration, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
            => Vec3(target, () => target.localScale, x => target.localScale = x, endValue, duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static TweenerCore<float, float, FloatOptions> DOScaleX(this Transform target, float endValue, float duration)
            => Float(target, () => target.localScale.x, x =>
            {
                Vector3 p = target.localScale;
                p.x = x;
                target.localScale = p;
            }, endValue, duration);

        // Fast: each euler axis turns the shortest way to its end angle.
        public static TweenerCore<Vector3, Vector3, VectorOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Vec3(target, () => target.eulerAngles, x => target.eulerAngles = x, endValue, duration)
                .WithCalc((s, e, f) => s + new Vector3(Mathf.DeltaAngle(s.x, e.x), Mathf.DeltaAngle(s.y, e.y), Mathf.DeltaAngle(s.z, e.z)) * f);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
            => Tag(DOTween.Punch(() => target.localScale, x => target.localScale = x, punch, duration, vibrato, elasticity), target);

        // Blendable: adds the punch's change of rotation each step, so it combines with other rotations.
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOBlendablePunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            Vector3 applied = Vector3.zero;
            return Tag(DOTween.Punch(() => applied, x =>
            {
                target.Rotate(x - applied);
                applied = x;
            }, punch, duration, vibrato, elasticity), target);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true)
            => Shake(target, () => target.localScale, x => target.localScale = x, duration, strength, vibrato, randomness, false, fadeOut);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
            => Shake(target, () => target.localPosition, x => target.localPosition = x, duration, strength, vibrato, randomness, snapping, fadeOut);

        // Shake: random offsets (vibrato per second, within `strength`, shrinking if fadeOut), back at rest at the end.
        private static TweenerCore<Vector3, Vector3, VectorOptions> Shake(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            // Only whether randomness is zero or below matters here: above zero, each new
            // direction is fully random, while DOTween keeps each new direction within that many
            // degrees of the one before.
            int n = Math.Max(2, (int)(vibrato * duration) + 1);
            var points = new Vector3[n + 1];
            Vector3 dir = Vector3.zero;
            for (int i = 1; i < n; i++)
            {
                if (randomness <= 0f && i > 1) dir = -dir;
                else
                {
                    do dir = new Vector3((float)random.NextDouble() * 2 - 1, (float)random.NextDouble() * 2 - 1, (float)random.NextDouble() * 2 - 1);
                    while (dir.sqrMagnitude < 0.01f || dir.sqrMagnitude > 1f);
                    dir = dir.normalized;
                }
                points[i] = dir * (strength * (fadeOut ? 1f - (float)i / n : 1f));
            }
            var t = Vec3(target, getter, setter, Vector3.zero, duration, snapping).WithCalc((s, e, f) =>
            {
                float x = f * n;
                int i = Math.Min((int)x, n - 1);
                return s + Vector3.LerpUnclamped(points[i], points[i + 1], x - i);
            });
            t.ease = Ease.Linear;
            return t;
        }

        private static TweenerCore<Vector3, Vector3, VectorOptions> WithCalc(this TweenerCore<Vector3, Vector3, VectorOptions> t, Func<Vector3, Vector3, float, Vector3> calc)
        {
            t.calc = calc;
            return t;
        }

        private static T Tag<T>(T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        // RectTransform
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => Tag(DOTween.To(() => target.anchoredPosition, x => target.anchoredPosition = snapping ? (Vector2)Snap(x) : x, endValue, duration), target);

        public static TweenerCore<float, float, FloatOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
            => Float(target, () => target.anchoredPosition.x, x =>
            {
                Vector2 p = target.anchoredPosition;
                p.x = snapping ? (float)Math.Round(x) : x;
                target.anchoredPosition = p;
            }, endValue, duration);

        public static TweenerCore<float, float, FloatOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => Float(target, () => target.anchoredPosition.y, x =>
            {
                Vector2 p = target.anchoredPosition;
                p.y = snapping ? (float)Math.Round(x) : x;
                target.anchoredPosition = p;
            }, endValue, duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOPunchAnchorPos(this RectTransform target, Vector2 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
            => Tag(DOTween.Punch(() => target.anchoredPosition, x => target.anchoredPosition = snapping ? Snap(x) : x, punch, duration, vibrato, elasticity), target);

        // UI and lights
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
            => Float(target, () => target.alpha, x => target.alpha = x, endValue, duration);

        public static TweenerCore<float, float, FloatOptions> DOFade(this Graphic target, float endValue, float duration)
            => Float(target, () => target.color.a, x =>
            {
                Color c = target.color;
                c.a = x;
                target.color = c;
            }, endValue, duration);

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
            => Tag(DOTween.To(() => target.color, x => target.color = x, endValue, duration), target);

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
            => Float(target, () => target.fillAmount, x => target.fillAmount = x, Math.Clamp(endValue, 0f, 1f), duration);

        public static Sequence DOGradientColor(this Image target, Gradient gradient, float duration)
        {
            var s = DOTween.Sequence();
            // Evaluating the gradient also tweens its alpha keys, unlike DOTween, whose
            // DOGradientColor uses only the gradient's colors and not its alphas.
            s.Append(Float(target, () => 0f, x => target.color = gradient.Evaluate(x), 1f, duration).SetEase(Ease.Linear));
            s.target = target;
            return s;
        }

        public static TweenerCore<float, float, FloatOptions> DOIntensity(this Light target, float endValue, float duration)
            => Float(target, () => target.intensity, x => target.intensity = x, endValue, duration);

        public static TweenerCore<float, float, FloatOptions> DOValue(this Slider target, float endValue, float duration, bool snapping = false)
            => Float(target, () => target.value, x => target.value = snapping ? (float)Math.Round(x) : x, endValue, duration);
    }
}
