// Stands in for Unity's legacy animation and curves (Animation, AnimationState, AnimationClip, WrapMode, QueueMode,
// AnimationCullingType, AnimationCurve, Keyframe). Animation keeps which states play and for how long on Time.time
// (a clip lasts its length, queued clips follow), and poses nothing. AnimationCurve evaluates for real (Hermite).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

    public class AnimationClip : Object
    {
        float m_Length;
        readonly Dictionary<string, AnimationCurve> m_Curves = new Dictionary<string, AnimationCurve>();
        public float frameRate = 60f;
        public WrapMode wrapMode;
        public bool legacy;
        public AnimationClip() { }
        internal static AnimationClip Placeholder(string name, float length) => new AnimationClip { name = name ?? "", m_Length = length };
        /// <summary>As Unity: the clip lasts until the last key of its curves.</summary>
        public float length
        {
            get
            {
                float l = m_Length;
                foreach (var c in m_Curves.Values) if (c.length > 0) l = Mathf.Max(l, c[c.length - 1].time);
                return l;
            }
        }
        public bool isLooping => wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong;
        public bool empty => m_Curves.Count == 0;
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            string key = relativePath + "|" + type?.Name + "|" + propertyName;
            if (curve == null) m_Curves.Remove(key); else m_Curves[key] = curve;
        }
        public void ClearCurves() => m_Curves.Clear();
    }

    [Serializable]
    public class AnimationState
    {
        internal readonly Animation m_Owner;
        internal float m_StartClock, m_TimeAtStart, m_Speed = 1f;
        internal bool m_Playing;
        public AnimationClip clip { get; }
        public string name { get; set; }
        public float weight = 1f;
        public int layer;
        public WrapMode wrapMode;
        internal AnimationState(Animation owner, AnimationClip clip, string name) { m_Owner = owner; this.clip = clip; this.name = name; wrapMode = clip != null ? clip.wrapMode : WrapMode.Default; }

        public float length => clip != null ? clip.length : 0f;
        WrapMode Wrap => wrapMode != WrapMode.Default ? wrapMode : m_Owner.wrapMode;
        /// <summary>
        /// A negative speed counts as never ending here, while Unity stops a non-looping state
        /// played backwards once it reaches time 0.
        /// </summary>
        internal bool Ends => Wrap != WrapMode.Loop && Wrap != WrapMode.PingPong && Wrap != WrapMode.ClampForever && m_Speed > 0f;
        internal float EndClock => m_StartClock + (length - m_TimeAtStart) / m_Speed;
        internal bool PlayingAt(float now) => m_Playing && (!Ends || now < EndClock);

        public float time
        {
            get => m_Playing ? m_TimeAtStart + (Animation.Now - m_StartClock) * m_Speed : m_TimeAtStart;
            set { m_TimeAtStart = value; m_StartClock = Animation.Now; }
        }
        public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
        public float speed { get => m_Speed; set { m_TimeAtStart = time; m_StartClock = Animation.Now; m_Speed = value; } }
        public bool enabled
        {
            get => PlayingAt(Animation.Now);
            set { if (value) Start(Animation.Now); else m_Playing = false; }
        }
        internal void Start(float clock) { m_Playing = true; m_StartClock = clock; m_TimeAtStart = 0f; }
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        public bool animatePhysics;
        public AnimationCullingType cullingType;
        readonly List<AnimationState> m_States = new List<AnimationState>();
        readonly List<AnimationState> m_Queue = new List<AnimationState>();

        internal static float Now => Time.time;

        AnimationState Find(string name)
        {
            if (name == null) return null;
            if (clip != null && clip.name == name && !m_States.Exists(s => s.name == name)) m_States.Add(new AnimationState(this, clip, name));
            return m_States.Find(s => s.name == name);
        }

        /// <summary>Starts queued states once everything before them has finished.</summary>
        void Advance()
        {
            float now = Now;
            while (m_Queue.Count > 0)
            {
                float end = float.NegativeInfinity;
                bool busy = false;
                foreach (var s in m_States)
                {
                    if (!s.m_Playing) continue;
                    if (s.PlayingAt(now)) { busy = true; break; }
                    end = Mathf.Max(end, s.EndClock);
                }
                if (busy) break;
                var next = m_Queue[0];
                m_Queue.RemoveAt(0);
                foreach (var s in m_States) s.m_Playing = false;
                next.Start(float.IsNegativeInfinity(end) ? now : end);
            }
        }

        public AnimationState this[string name] => Find(name);
        public int GetClipCount() => m_States.Count;
        public AnimationClip GetClip(string name) => Find(name)?.clip;
        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            m_States.Add(new AnimationState(this, clip, newName));
        }
        public void RemoveClip(string clipName) { m_States.RemoveAll(s => s.name == clipName); m_Queue.RemoveAll(s => s.name == clipName); }
        public void RemoveClip(AnimationClip clip) { m_States.RemoveAll(s => s.clip == clip); m_Queue.RemoveAll(s => s.clip == clip); }

        public bool Play(PlayMode mode = PlayMode.StopSameLayer) => clip != null && Play(clip.name, mode);
        /// <summary>
        /// The mode argument is ignored: every other state stops, whatever its layer, where Unity's
        /// StopSameLayer stops only states in the same layer.
        /// </summary>
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            var st = Find(animation);
            if (st == null) return false;
            m_Queue.Clear();
            foreach (var s in m_States) if (s != st) s.m_Playing = false;
            st.Start(Now);
            return true;
        }
        /// <summary>
        /// Unlike Unity, nothing is blended: fadeLength and mode are ignored and the state starts
        /// at once, as Play would start it.
        /// </summary>
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) => Play(animation, mode);
        public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
        {
            var st = Find(animation);
            if (st == null) return null;
            if (queue == QueueMode.PlayNow) { Play(animation, mode); return st; }
            Advance();
            bool busy = m_States.Exists(s => s.PlayingAt(Now));
            if (!busy && m_Queue.Count == 0) { Play(animation, mode); return st; }
            m_Queue.Add(st);
            return st;
        }
        /// <summary>
        /// As with CrossFade, fadeLength is ignored here, unlike Unity, which fades the queued
        /// state in.
        /// </summary>
        public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
            => PlayQueued(animation, queue, mode);

        public void Stop() { m_Queue.Clear(); foreach (var s in m_States) { s.m_Playing = false; s.m_TimeAtStart = 0f; } }
        public void Stop(string name) { var s = Find(name); if (s != null) { s.m_Playing = false; s.m_TimeAtStart = 0f; } }
        public void Rewind() { foreach (var s in m_States) s.time = 0f; }
        public void Rewind(string name) { var s = Find(name); if (s != null) s.time = 0f; }
        /// <summary>
        /// Does nothing here; Unity's Sample applies the current state of every enabled clip to the
        /// object at once.
        /// </summary>
        public void Sample() { }

        public bool isPlaying { get { Advance(); return m_States.Exists(s => s.PlayingAt(Now)); } }
        public bool IsPlaying(string name) { Advance(); var s = Find(name); return s != null && s.PlayingAt(Now); }
        public IEnumerator GetEnumerator() { Advance(); return new List<AnimationState>(m_States).GetEnumerator(); }
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; inWeight = outWeight = 1f / 3f; }
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
        public float inWeight { get; set; }
        public float outWeight { get; set; }
    }

    [Serializable]
    public class AnimationCurve
    {
        List<Keyframe> m_Keys = new List<Keyframe>();
        public WrapMode preWrapMode = WrapMode.Clamp;
        public WrapMode postWrapMode = WrapMode.Clamp;
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => m_Keys.ToArray();
            set { m_Keys = new List<Keyframe>(value ?? new Keyframe[0]); m_Keys.Sort((a, b) => a.time.CompareTo(b.time)); }
        }
        public int length => m_Keys.Count;
        public Keyframe this[int index] => m_Keys[index];

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
        public int AddKey(Keyframe key)
        {
            if (m_Keys.Exists(k => k.time == key.time)) return -1;
            int i = 0;
            while (i < m_Keys.Count && m_Keys[i].time < key.time) i++;
            m_Keys.Insert(i, key);
            return i;
        }
        public int MoveKey(int index, Keyframe key) { m_Keys.RemoveAt(index); return AddKey(key); }
        public void RemoveKey(int index) => m_Keys.RemoveAt(index);

        /// <summary>Cubic Hermite between keys using their tangents; clamped, looped or ping-ponged outside.</summary>
        public float Evaluate(float time)
        {
            int n = m_Keys.Count;
            if (n == 0) return 0f;
            if (n == 1) return m_Keys[0].value;
            float t0 = m_Keys[0].time, t1 = m_Keys[n - 1].time, span = t1 - t0;
            WrapMode wrap = time < t0 ? preWrapMode : time > t1 ? postWrapMode : WrapMode.Clamp;
            if (span > 0f && wrap == WrapMode.Loop) time = t0 + Mathf.Repeat(time - t0, span);
            else if (span > 0f && wrap == WrapMode.PingPong) time = t0 + Mathf.PingPong(time - t0, span);
            if (time <= t0) return m_Keys[0].value;
            if (time >= t1) return m_Keys[n - 1].value;
            int i = 0;
            while (m_Keys[i + 1].time < time) i++;
            Keyframe a = m_Keys[i], b = m_Keys[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * a.outTangent * dt
                 + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * b.inTangent * dt;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
            => new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
            => new AnimationCurve(new Keyframe(timeStart, value, 0f, 0f), new Keyframe(timeEnd, value, 0f, 0f));
    }
}
