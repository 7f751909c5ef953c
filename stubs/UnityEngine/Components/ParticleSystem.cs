// Stands in for Unity's Shuriken particles (ParticleSystem with its Main/Emission/Shape/VelocityOverLifetime modules,
// MinMaxCurve, MinMaxGradient, ParticleSystemRenderer): state only but consistent. Nothing is drawn; the system keeps
// its settings and counts particles: emitted at rateOverTime while playing (on Time.time, or unscaled time when the
// main module says so, times simulationSpeed), by Emit and Simulate, each living startLifetime seconds.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Mesh = 6, ConeVolume = 8, Circle = 10, SingleSidedEdge = 12, MeshRenderer = 13, SkinnedMeshRenderer = 14, BoxShell = 15, BoxEdge = 16, Donut = 17, Rectangle = 18, Sprite = 19, SpriteRenderer = 20 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4, None = 5 }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode;
        public Mesh mesh;
    }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constant, constantMin, constantMax, curveMultiplier;
            public AnimationCurve curve, curveMin, curveMax;
            public MinMaxCurve(float constant) : this() { this.constant = constant; constantMax = constant; curveMultiplier = 1f; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; curveMultiplier = 1f; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { mode = ParticleSystemCurveMode.Curve; curveMultiplier = multiplier; this.curve = curve; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
            public float Evaluate(float time, float lerpFactor = 1f)
            {
                switch (mode)
                {
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(constantMin, constantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve: return curve != null ? curve.Evaluate(time) * curveMultiplier : 0f;
                    case ParticleSystemCurveMode.TwoCurves:
                        return Mathf.Lerp(curveMin != null ? curveMin.Evaluate(time) : 0f, curveMax != null ? curveMax.Evaluate(time) : 0f, lerpFactor) * curveMultiplier;
                    default: return constant;
                }
            }
        }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color color, colorMin, colorMax;
            public MinMaxGradient(Color color) : this() { this.color = color; colorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct MainModule
        {
            internal ParticleSystem m_PS;
            public float duration { get => m_PS.m_Duration; set => m_PS.m_Duration = value; }
            public bool loop { get => m_PS.m_Loop; set => m_PS.m_Loop = value; }
            public MinMaxCurve startDelay { get => m_PS.m_StartDelay; set => m_PS.m_StartDelay = value; }
            public MinMaxCurve startLifetime { get => m_PS.m_StartLifetime; set => m_PS.m_StartLifetime = value; }
            public MinMaxCurve startSpeed { get => m_PS.m_StartSpeed; set => m_PS.m_StartSpeed = value; }
            public MinMaxCurve startSize { get => m_PS.m_StartSize; set => m_PS.m_StartSize = value; }
            public MinMaxCurve startRotation { get => m_PS.m_StartRotation; set => m_PS.m_StartRotation = value; }
            public MinMaxGradient startColor { get => m_PS.m_StartColor; set => m_PS.m_StartColor = value; }
            public MinMaxCurve gravityModifier { get => m_PS.m_Gravity; set => m_PS.m_Gravity = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => m_PS.m_Space; set => m_PS.m_Space = value; }
            public float simulationSpeed { get => m_PS.m_SimSpeed; set => m_PS.m_SimSpeed = value; }
            public bool useUnscaledTime { get => m_PS.m_Unscaled; set => m_PS.m_Unscaled = value; }
            public bool playOnAwake { get => m_PS.m_PlayOnAwake; set => m_PS.m_PlayOnAwake = value; }
            public int maxParticles { get => m_PS.m_MaxParticles; set => m_PS.m_MaxParticles = value; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem m_PS;
            public bool enabled { get => m_PS.m_EmissionOn; set => m_PS.m_EmissionOn = value; }
            public MinMaxCurve rateOverTime { get => m_PS.m_Rate; set => m_PS.m_Rate = value; }
            public float rateOverTimeMultiplier { get => m_PS.m_Rate.mode == ParticleSystemCurveMode.Constant ? m_PS.m_Rate.constant : m_PS.m_Rate.curveMultiplier; set { if (m_PS.m_Rate.mode == ParticleSystemCurveMode.Constant) m_PS.m_Rate.constant = value; else m_PS.m_Rate.curveMultiplier = value; } }
            public MinMaxCurve rateOverDistance { get => m_PS.m_RateDistance; set => m_PS.m_RateDistance = value; }
        }

        public struct ShapeModule
        {
            internal ParticleSystem m_PS;
            public bool enabled { get => m_PS.m_ShapeOn; set => m_PS.m_ShapeOn = value; }
            public ParticleSystemShapeType shapeType { get => m_PS.m_ShapeType; set => m_PS.m_ShapeType = value; }
            public float radius { get => m_PS.m_Radius; set => m_PS.m_Radius = value; }
            public float radiusThickness { get => m_PS.m_RadiusThickness; set => m_PS.m_RadiusThickness = value; }
            public float angle { get => m_PS.m_Angle; set => m_PS.m_Angle = value; }
            public float arc { get => m_PS.m_Arc; set => m_PS.m_Arc = value; }
            public float length { get => m_PS.m_Length; set => m_PS.m_Length = value; }
            public Vector3 position { get => m_PS.m_ShapePos; set => m_PS.m_ShapePos = value; }
            public Vector3 rotation { get => m_PS.m_ShapeRot; set => m_PS.m_ShapeRot = value; }
            public Vector3 scale { get => m_PS.m_ShapeScale; set => m_PS.m_ShapeScale = value; }
        }

        public struct VelocityOverLifetimeModule
        {
            internal ParticleSystem m_PS;
            public bool enabled { get => m_PS.m_VelOn; set => m_PS.m_VelOn = value; }
            public MinMaxCurve x { get => m_PS.m_VelX; set => m_PS.m_VelX = value; }
            public MinMaxCurve y { get => m_PS.m_VelY; set => m_PS.m_VelY = value; }
            public MinMaxCurve z { get => m_PS.m_VelZ; set => m_PS.m_VelZ = value; }
            public ParticleSystemSimulationSpace space { get => m_PS.m_VelSpace; set => m_PS.m_VelSpace = value; }
        }

        // ---- settings (serialized state the modules write through to) ----
        internal float m_Duration = 5f, m_SimSpeed = 1f;
        internal bool m_Loop = true, m_Unscaled, m_PlayOnAwake = true;
        internal MinMaxCurve m_StartDelay = 0f, m_StartLifetime = 5f, m_StartSpeed = 5f, m_StartSize = 1f, m_StartRotation = 0f, m_Gravity = 0f;
        internal MinMaxGradient m_StartColor = Color.white;
        internal ParticleSystemSimulationSpace m_Space;
        internal int m_MaxParticles = 1000;
        internal bool m_EmissionOn = true;
        internal MinMaxCurve m_Rate = 10f, m_RateDistance = 0f;
        internal bool m_ShapeOn = true;
        internal ParticleSystemShapeType m_ShapeType = ParticleSystemShapeType.Cone;
        internal float m_Radius = 1f, m_RadiusThickness = 1f, m_Angle = 25f, m_Arc = 360f, m_Length = 5f;
        internal Vector3 m_ShapePos, m_ShapeRot, m_ShapeScale = Vector3.one;
        internal bool m_VelOn;
        internal MinMaxCurve m_VelX = 0f, m_VelY = 0f, m_VelZ = 0f;
        internal ParticleSystemSimulationSpace m_VelSpace;

        // ---- playback state ----
        bool m_Touched, m_Playing, m_Paused, m_Emitting;
        float m_Time, m_Age, m_Clock, m_Carry;
        readonly List<float> m_Births = new List<float>();

        public MainModule main => new MainModule { m_PS = this };
        public EmissionModule emission => new EmissionModule { m_PS = this };
        public ShapeModule shape => new ShapeModule { m_PS = this };
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule { m_PS = this };

        float Now => m_Unscaled ? Time.unscaledTime : Time.time;
        /// <summary>
        /// Every particle shares this one lifetime, read each step, so TwoConstants gives
        /// constantMax and a curve gives its value at time 0. Unity instead picks each particle's
        /// lifetime at birth, between the two constants or curves.
        /// </summary>
        float Lifetime => m_StartLifetime.mode == ParticleSystemCurveMode.Constant ? m_StartLifetime.constant : m_StartLifetime.Evaluate(0f, 1f);

        /// <summary>Brings the simulation up to the clock (playOnAwake counts from the first look).</summary>
        void Sync()
        {
            float now = Now;
            // When playOnAwake is set, play starts on the first query of this system rather than
            // at Awake, and the clock starts there too. Unity starts such a system when its object
            // awakes.
            if (!m_Touched) { m_Touched = true; m_Playing = m_Emitting = m_PlayOnAwake; m_Clock = now; return; }
            float dt = now - m_Clock;
            m_Clock = now;
            if (m_Playing && !m_Paused && dt > 0f) Step(dt * m_SimSpeed);
        }

        void Step(float dt)
        {
            if (m_Emitting && m_EmissionOn)
            {
                // Neither startDelay nor rateOverDistance nor the shape or velocity settings enter
                // this count, unlike Unity, which holds emission back for startDelay after Play
                // and also emits by distance moved.
                m_Carry += m_Rate.Evaluate(m_Duration > 0f ? m_Time / m_Duration : 0f) * dt;
                int n = (int)m_Carry;
                m_Carry -= n;
                Add(n, m_Age + dt);
            }
            m_Age += dt;
            m_Time += dt;
            if (m_Time >= m_Duration)
            {
                if (m_Loop && m_Duration > 0f) m_Time %= m_Duration;
                else { m_Time = m_Duration; m_Emitting = false; }
            }
            float life = Lifetime;
            // Particles are aged against the lifetime read now, so changing startLifetime shortens
            // or lengthens particles already alive, unlike Unity, where a particle keeps the
            // lifetime it was born with.
            m_Births.RemoveAll(b => m_Age - b >= life);
            if (!m_Emitting && m_Births.Count == 0) m_Playing = false;
        }

        void Add(int count, float birth)
        {
            for (int i = 0; i < count && m_Births.Count < m_MaxParticles; i++) m_Births.Add(birth);
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren) { yield return this; yield break; }
            foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) yield return ps;
        }

        public bool isPlaying { get { Sync(); return m_Playing && !m_Paused; } }
        public bool isEmitting { get { Sync(); return m_Playing && !m_Paused && m_Emitting; } }
        public bool isStopped { get { Sync(); return !m_Playing; } }
        public bool isPaused { get { Sync(); return m_Playing && m_Paused; } }
        public int particleCount { get { Sync(); return m_Births.Count; } }
        public float time { get { Sync(); return m_Time; } set { Sync(); m_Time = value; } }
        public float totalTime { get { Sync(); return m_Age; } }

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.Sync();
                if (!ps.m_Playing) { ps.m_Time = 0f; ps.m_Carry = 0f; }
                ps.m_Playing = true; ps.m_Paused = false; ps.m_Emitting = true;
            }
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.Sync();
                ps.m_Emitting = false; ps.m_Paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.m_Births.Clear();
                if (ps.m_Births.Count == 0) { ps.m_Playing = false; ps.m_Time = 0f; }
            }
        }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { foreach (var ps in Systems(withChildren)) { ps.Sync(); if (ps.m_Playing) ps.m_Paused = true; } }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { foreach (var ps in Systems(withChildren)) { ps.Sync(); ps.m_Births.Clear(); } }
        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren)
        {
            foreach (var ps in Systems(withChildren)) { ps.Sync(); if (ps.m_Playing) return true; }
            return false;
        }
        public void Emit(int count) { Sync(); Add(count, m_Age); }

        /// <summary>As Unity: fast-forwards by t seconds (from the start when restart), then leaves the system paused.</summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.Sync();
                if (restart) { ps.m_Births.Clear(); ps.m_Time = 0f; ps.m_Age = 0f; ps.m_Carry = 0f; ps.m_Emitting = true; }
                else if (!ps.m_Playing) ps.m_Emitting = true;
                ps.m_Playing = true;
                // Advances by t in one step whatever fixedTimeStep says, so all particles emitted
                // in that time share one birth time. Unity with fixedTimeStep instead splits t
                // into fixed-delta steps.
                ps.Step(t);
                ps.m_Paused = ps.m_Playing;
            }
        }
    }
}
