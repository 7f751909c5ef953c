// Stand-in for DOTween (Demigiant): the shortcut extensions (ShortcutExtensions and the UI/audio modules) that
// tween a component's value; the component is the tween's target.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener Vector3Tween(Component target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, bool snapping = false)
        {
            Vector3 start = default;
            return DOTween.Make(() => { start = get(); return (end - start).magnitude; }, a =>
            {
                Vector3 v = start + (end - start) * a;
                if (snapping) v = new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
                set(v);
            }, duration, target);
        }

        static Tweener FloatTween(Component target, Func<float> get, Action<float> set, float end, float duration, bool snapping = false)
        {
            float start = 0f;
            return DOTween.Make(() => { start = get(); return Math.Abs(end - start); }, a =>
            {
                float v = start + (end - start) * a;
                set(snapping ? Mathf.Round(v) : v);
            }, duration, target);
        }

        static Tweener ColorTween(object target, Func<Color> get, Action<Color> set, Color end, float duration, bool alphaOnly = false)
        {
            Color start = default;
            return DOTween.Make(() => { start = get(); return 0f; }, a =>
            {
                Color v = start + (end - start) * a;
                if (alphaOnly) { Color c = get(); c.a = v.a; v = c; }
                set(v);
            }, duration, target);
        }

        // Transform
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Vector3Tween(target, () => target.position, v => target.position = v, endValue, duration, snapping);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            FloatTween(target, () => target.position.y, y => { Vector3 p = target.position; p.y = y; target.position = p; }, endValue, duration, snapping);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Vector3Tween(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            FloatTween(target, () => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration, snapping);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Vector3Tween(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            FloatTween(target, () => target.localScale.y, y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(target, false, endValue, duration, mode);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(target, true, endValue, duration, mode);

        /// <summary>Fast: the shortest way (each euler axis within 180 degrees); FastBeyond360: the euler difference as
        /// given; WorldAxisAdd/LocalAxisAdd: endValue is an euler amount added around world or local axes.</summary>
        static Tweener Rotate(Transform target, bool local, Vector3 endValue, float duration, RotateMode mode)
        {
            Quaternion startRot = default;
            Vector3 startEuler = default, change = default;
            return DOTween.Make(() =>
            {
                startRot = local ? target.localRotation : target.rotation;
                startEuler = startRot.eulerAngles;
                if (mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd) change = endValue;
                else
                {
                    change = endValue - startEuler;
                    if (mode == RotateMode.Fast)
                        change = new Vector3(Mathf.DeltaAngle(0f, change.x), Mathf.DeltaAngle(0f, change.y), Mathf.DeltaAngle(0f, change.z));
                }
                return change.magnitude;
            }, a =>
            {
                Quaternion r;
                if (mode == RotateMode.WorldAxisAdd)
                {
                    // the world-space amount, re-expressed in the parent's space for a local rotation
                    Quaternion parent = local && target.parent != null ? target.parent.rotation : Quaternion.identity;
                    Quaternion add = Quaternion.Euler(change * a);
                    r = Quaternion.Inverse(parent) * add * parent * startRot;
                }
                else if (mode == RotateMode.LocalAxisAdd) r = startRot * Quaternion.Euler(change * a);
                else r = Quaternion.Euler(startEuler + change * a);
                if (local) target.localRotation = r; else target.rotation = r;
            }, duration, target);
        }

        /// <summary>Adds the rotation by steps, so other tweens on the same transform blend with it.</summary>
        public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 applied = Vector3.zero;
            return DOTween.Make(() => { applied = Vector3.zero; return byValue.magnitude; }, a =>
            {
                Vector3 v = byValue * a;
                Quaternion step = Quaternion.Euler(v - applied);
                target.localRotation = mode == RotateMode.WorldAxisAdd ? step * target.localRotation : target.localRotation * step;
                applied = v;
            }, duration, target);
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            DOTween.Punch(() => target.localScale, v => target.localScale = v, punch, duration, vibrato, elasticity).SetTarget(target);

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            Vector3 start = default;
            Vector3[] points = null;
            return DOTween.Make(() => { start = target.localPosition; points = ShakePoints(duration, strength, vibrato, randomness, fadeOut); return 0f; }, a =>
            {
                Vector3 v = start + Sample(points, a);
                if (snapping) v = new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
                target.localPosition = v;
            }, duration, target).SetEase(Ease.Linear);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Quaternion start = default;
            Vector3[] points = null;
            return DOTween.Make(() => { start = target.localRotation; points = ShakePoints(duration, strength, vibrato, randomness, fadeOut); return 0f; },
                a => target.localRotation = start * Quaternion.Euler(Sample(points, a)), duration, target).SetEase(Ease.Linear);
        }

        /// <summary>vibrato shakes per second: alternating offsets scaled by strength, turned by up to `randomness`
        /// towards a random direction, shrinking to zero when fadeOut; the last point is the start value.</summary>
        static Vector3[] ShakePoints(float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            int n = Math.Max(2, Mathf.RoundToInt(vibrato * duration));
            var points = new Vector3[n + 1];
            float mix = Mathf.Clamp01(randomness / 180f);
            for (int i = 0; i < n; i++)
            {
                Vector3 dir = Vector3.Lerp(i % 2 == 0 ? Vector3.one : -Vector3.one, UnityEngine.Random.insideUnitSphere, mix);
                float amp = fadeOut ? 1f - (float)i / n : 1f;
                points[i] = Vector3.Scale(strength, dir) * amp;
            }
            points[0] = Vector3.zero;
            points[n] = Vector3.zero;
            return points;
        }

        static Vector3 Sample(Vector3[] points, float a)
        {
            float f = Mathf.Clamp01(a) * (points.Length - 1);
            int i = Math.Min((int)f, points.Length - 2);
            return Vector3.Lerp(points[i], points[i + 1], f - i);
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.KillTarget(target, complete);

        // SpriteRenderer
        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            ColorTween(target, () => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            ColorTween(target, () => target.color, c => target.color = c, WithAlpha(target.color, endValue), duration, true);

        // Material
        public static Tweener DOColor(this Material target, Color endValue, string property, float duration) =>
            ColorTween(target, () => target.GetColor(property), c => target.SetColor(property, c), endValue, duration);

        // Light
        public static Tweener DOIntensity(this Light target, float endValue, float duration) =>
            FloatTween(target, () => target.intensity, v => target.intensity = v, endValue, duration);

        // AudioSource
        public static Tweener DOPitch(this AudioSource target, float endValue, float duration) =>
            FloatTween(target, () => target.pitch, v => target.pitch = v, endValue, duration);

        // UI
        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            ColorTween(target, () => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            ColorTween(target, () => target.color, c => target.color = c, WithAlpha(target.color, endValue), duration, true);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            FloatTween(target, () => target.alpha, v => target.alpha = v, endValue, duration);

        static Color WithAlpha(Color c, float a) { c.a = a; return c; }
    }
}
