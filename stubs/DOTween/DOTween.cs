// Stand-in for DOTween (Demigiant): the DOTween and DOVirtual entry points, the tween list and the hidden
// component that advances the tweens each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> _tweens = new List<Tween>();
        static DOTweenComponent _component;

        internal static T Add<T>(T t) where T : Tween
        {
            Component();
            _tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t) => _tweens.Remove(t);

        /// <summary>The hidden updater; re-created when it was destroyed (scene reset).</summary>
        internal static DOTweenComponent Component()
        {
            if (_component == null)
            {
                Drop();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _component = go.AddComponent<DOTweenComponent>();
            }
            return _component;
        }

        internal static void Clear(DOTweenComponent owner)
        {
            if (!ReferenceEquals(_component, owner)) return;
            Drop();
            _component = null;
        }

        /// <summary>Forgets every tween (their world was destroyed).</summary>
        static void Drop()
        {
            foreach (var t in _tweens) { t.active = false; t.isPlaying = false; }
            _tweens.Clear();
        }

        internal static void Update(float deltaTime, float unscaledDeltaTime)
        {
            foreach (var t in _tweens.ToArray())
                t.Advance(t.isIndependentUpdate ? unscaledDeltaTime : deltaTime);
            _tweens.RemoveAll(t => !t.active);
        }

        internal static Tweener Make(Func<float> startup, Action<float> apply, float duration, object target = null)
        {
            return Add(new ValueTweener { startup = startup, apply = apply, duration = duration, target = target });
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float start = 0f;
            return Make(() => { start = getter(); return Math.Abs(endValue - start); },
                a => setter(start + (endValue - start) * a), duration);
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            Color start = default;
            return Make(() => { start = getter(); Color d = endValue - start; return (float)Math.Sqrt(d.r * d.r + d.g * d.g + d.b * d.b + d.a * d.a); },
                a => setter(start + (endValue - start) * a), duration);
        }

        /// <summary>Shakes the value back and forth along `direction` with `vibrato` swings that decay to the start
        /// value; swings opposite to the direction are scaled by `elasticity`.</summary>
        public static Tweener Punch(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 direction, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 start = default;
            return Make(() => { start = getter(); return 0f; },
                a => setter(start + direction * PunchOffset(a, vibrato, elasticity)), duration);
        }

        internal static float PunchOffset(float a, int vibrato, float elasticity)
        {
            if (a >= 1f) return 0f;
            float s = (float)Math.Sin(Math.PI * Math.Max(1, vibrato) * a);
            if (s < 0f) s *= Mathf.Clamp01(elasticity);
            return s * (1f - a);
        }

        public static Sequence Sequence() => Add(new Sequence());

        /// <summary>Kills the tweens whose id or target is `targetOrId`; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null) return 0;
            int n = 0;
            foreach (var t in _tweens.ToArray())
            {
                if (!t.active || !(Equals(t.id, targetOrId) || Equals(t.target, targetOrId))) continue;
                t.Kill(complete);
                n++;
            }
            return n;
        }

        internal static int KillTarget(object target, bool complete)
        {
            int n = 0;
            foreach (var t in _tweens.ToArray())
            {
                if (!t.active || !Equals(t.target, target)) continue;
                t.Kill(complete);
                n++;
            }
            return n;
        }

        internal static Coroutine WaitForCompletion(Tween t) => Component().StartCoroutine(WaitRoutine(t));

        static IEnumerator WaitRoutine(Tween t)
        {
            while (t.active && !t.isComplete) yield return null;
        }
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return DOTween.Make(() => Math.Abs(to - from), a => onVirtualUpdate(from + (to - from) * a), duration);
        }

        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Tweener t = DOTween.Make(null, null, delay);
            t.onComplete = callback;
            t.isIndependentUpdate = ignoreTimeScale;
            t.easeType = Ease.Linear;
            return t;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>Hidden DontDestroyOnLoad object that advances every tween once per frame.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        void Update() => DOTween.Update(Time.deltaTime, Time.unscaledDeltaTime);

        void OnDestroy() => DOTween.Clear(this);
    }
}
