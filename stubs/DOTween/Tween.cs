// Stand-in for DOTween (Demigiant): the Tween, Tweener and Sequence types, their enums and callbacks.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    /// <summary>
    /// Unlike DOTween's Ease, which also has Flash, InFlash, OutFlash, InOutFlash and internal
    /// values after InOutBounce, this stub lacks those members; the members it has keep DOTween's
    /// order and numbers.
    /// </summary>
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum UpdateType { Normal, Late, Fixed, Manual }

    /// <summary>A tween or sequence. Time runs in GotoFull(position since the end of the delay).</summary>
    public abstract class Tween
    {
        public object id;
        public object target;

        internal TweenCallback onStart, onUpdate, onComplete;
        internal float delay, duration, elapsedDelay, fullPosition;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease easeType = Ease.OutQuad;
        internal bool isSpeedBased, isIndependentUpdate, isRecyclable, isSequenced;
        internal bool active = true, isPlaying = true, isComplete, startupDone, playedOnce;

        /// <summary>Captures start values; returns false when the target is gone.</summary>
        internal abstract bool Startup();
        /// <summary>Applies the value for a position inside loop number `loop` (0-based).</summary>
        internal abstract void Apply(float position, int loop, bool backwards);

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        internal bool TargetDestroyed => target is UnityEngine.Object o && o == null;

        internal void Advance(float dt)
        {
            if (!active || !isPlaying) return;
            if (TargetDestroyed) { Kill(false); return; }
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            GotoFull(fullPosition + dt);
        }

        internal void GotoFull(float p)
        {
            if (!startupDone)
            {
                if (!Startup()) { Kill(false); return; }
                startupDone = true;
            }
            if (!playedOnce)
            {
                playedOnce = true;
                onStart?.Invoke();
                if (!active) return;
            }
            bool wasComplete = isComplete;
            bool completes = duration <= 0f || (loops >= 0 && p >= FullDuration);
            int loop;
            float pos;
            if (completes)
            {
                p = duration <= 0f ? 0f : FullDuration;
                loop = Math.Max(1, loops) - 1;
                pos = duration;
            }
            else
            {
                loop = (int)(p / duration);
                pos = p - loop * duration;
            }
            fullPosition = p;
            completedLoops = completes ? Math.Max(1, loops) : loop;
            try { Apply(pos, loop, loopType == LoopType.Yoyo && loop % 2 == 1); }
            catch (NullReferenceException)
            {
                // safe mode: a tween whose target or field is gone is killed
                UnityEngine.Debug.LogWarning("DOTween: a tween's target or field is missing; the tween was killed");
                Kill(false);
                return;
            }
            onUpdate?.Invoke();
            isComplete = completes;
            if (completes && !wasComplete)
            {
                if (!isSequenced) isPlaying = false;
                onComplete?.Invoke();
                // This stub has no autoKill setting, so a top-level tween is always killed when it
                // completes; DOTween kills it only while autoKill is on (the default) and
                // otherwise leaves it paused so it can be replayed.
                if (!isSequenced && active && isComplete) Kill(false);
            }
        }

        internal void Kill(bool complete)
        {
            if (!active) return;
            if (complete && !isComplete && loops >= 0) GotoFull(FullDuration);
            active = false;
            isPlaying = false;
        }

        internal virtual void Rewind(bool includeDelay)
        {
            isPlaying = false;
            isComplete = false;
            if (includeDelay) elapsedDelay = 0f;
            if (startupDone)
            {
                fullPosition = 0f;
                completedLoops = 0;
                Apply(0f, 0, false);
            }
        }

        /// <summary>Eased amount for a position inside a loop; yoyo loops run backwards in time.</summary>
        internal float Eased(float position, bool backwards)
        {
            float t = duration > 0f ? position / duration : 1f;
            if (backwards) t = 1f - t;
            return EaseFunctions.Evaluate(easeType, t);
        }
    }

    public abstract class Tweener : Tween { }

    /// <summary>A tweener over one value: the startup captures it and returns the distance (for speed-based
    /// tweens); apply receives the eased amount, which grows by one per loop for incremental loops.</summary>
    internal sealed class ValueTweener : Tweener
    {
        internal Func<float> startup;
        internal Action<float> apply;

        internal override bool Startup()
        {
            if (TargetDestroyed) return false;
            float distance = startup != null ? startup() : 0f;
            if (isSpeedBased) duration = duration > 0f ? distance / duration : 0f;
            return true;
        }

        internal override void Apply(float position, int loop, bool backwards)
        {
            float e = Eased(position, backwards);
            apply?.Invoke(loopType == LoopType.Incremental ? loop + e : e);
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<Tween> _children = new List<Tween>();
        readonly List<float> _starts = new List<float>();
        float _lastInsert, _lastApplied;

        internal Sequence() { easeType = Ease.Linear; }

        internal void Insert(float atPosition, Tween t)
        {
            DOTween.Remove(t);
            t.isSequenced = true;
            t.isPlaying = true;
            atPosition += t.delay;
            t.delay = 0f;
            _lastInsert = atPosition;
            _children.Add(t);
            _starts.Add(atPosition);
            float end = atPosition + (t.loops < 0 ? t.duration : t.FullDuration);
            if (end > duration) duration = end;
        }

        internal float LastInsert => _lastInsert;

        internal override bool Startup() => true;

        internal override void Apply(float position, int loop, bool backwards)
        {
            float p = duration * Eased(position, backwards);
            bool forward = p >= _lastApplied;
            _lastApplied = p;
            for (int n = 0; n < _children.Count; n++)
            {
                int i = forward ? n : _children.Count - 1 - n;
                Tween c = _children[i];
                float local = p - _starts[i];
                if (local < 0f)
                {
                    if (!c.startupDone || c.fullPosition <= 0f) continue;
                    local = 0f;
                }
                float end = c.loops < 0 ? c.duration : c.FullDuration;
                if (local > end) local = end;
                if (c.isComplete && local >= end) continue;
                c.GotoFull(local);
            }
        }

        internal override void Rewind(bool includeDelay)
        {
            base.Rewind(includeDelay);
            _lastApplied = 0f;
        }
    }
}
