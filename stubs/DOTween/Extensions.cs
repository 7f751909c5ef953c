// Stand-in for DOTween (Demigiant): TweenSettingsExtensions (chained settings and callbacks) and TweenExtensions
// (control and queries on a tween).
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// Only this one-argument form exists here. Real DOTween also has SetEase(ease, overshoot),
        /// SetEase(ease, amplitude, period) and SetEase(AnimationCurve). So in this stub, Back and
        /// Elastic curves always use the fixed constants in EaseFunctions.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.easeType = ease; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t.startupDone) return t;
            t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (!t.startupDone) t.delay = delay; return t; }

        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween
        {
            if (!t.startupDone) t.isSpeedBased = isSpeedBased;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        /// <summary>Only UpdateType.Normal is used by the game; every tween advances in Update.</summary>
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T SetRecyclable<T>(this T t, bool recyclable = true) where T : Tween { t.isRecyclable = recyclable; return t; }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s.active && !s.startupDone && t != null && t.active && !t.isSequenced) s.Insert(s.duration, t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s.active && !s.startupDone && t != null && t.active && !t.isSequenced) s.Insert(s.LastInsert, t);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t.active && !t.isSequenced && !t.isComplete) t.isPlaying = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t.active && !t.isSequenced) t.isPlaying = false;
            return t;
        }

        /// <summary>Goes back to the start (applying the start values if the tween had started) and pauses.</summary>
        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (t.active && !t.isSequenced) t.Rewind(includeDelay);
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (!t.isSequenced) t.Kill(complete);
        }

        public static bool IsActive(this Tween t) => t.active;
        public static bool IsPlaying(this Tween t) => t.active && t.isPlaying;
        public static bool IsComplete(this Tween t) => t.active && t.isComplete;
        public static bool IsInitialized(this Tween t) => t.active && t.startupDone;

        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (!t.active) return 0f;
            return includeLoops ? t.FullDuration : t.duration;
        }

        /// <summary>A coroutine (on the DOTween object) that ends when the tween completes or is killed.</summary>
        public static YieldInstruction WaitForCompletion(this Tween t) => DOTween.WaitForCompletion(t);
    }
}
