// Stands in for Unity's Mecanim (Animator, AnimatorStateInfo, AnimatorTransitionInfo, AnimatorClipInfo,
// RuntimeAnimatorController, StateMachineBehaviour, IK/MatchTarget types): state only. Parameters are kept and read
// back; Play/CrossFade record the state played per layer (a cross-fade lasts its duration on the animator's clock,
// Time.time/unscaledTime plus any manual Update(dt)); IK and MatchTarget calls are recorded (the frame runs the IK pass,
// OnAnimatorIK). Nothing is posed.
// StateMachineBehaviours are called by whoever plays the host's part, as Unity's animator would.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
    public enum AvatarIKGoal { LeftFoot = 0, RightFoot = 1, LeftHand = 2, RightHand = 3 }
    public enum AvatarIKHint { LeftKnee = 0, RightKnee = 1, LeftElbow = 2, RightElbow = 3 }
    public enum AvatarTarget { Root = 0, Body = 1, LeftFoot = 2, RightFoot = 3, LeftHand = 4, RightHand = 5 }

    public struct MatchTargetWeightMask
    {
        public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight) { this.positionXYZWeight = positionXYZWeight; this.rotationWeight = rotationWeight; }
        public Vector3 positionXYZWeight { get; set; }
        public float rotationWeight { get; set; }
    }

    /// <summary>The arguments of the last Animator.MatchTarget call (stand-in record, not Unity API).</summary>
    public struct MatchTargetRecord
    {
        public Vector3 matchPosition; public Quaternion matchRotation; public AvatarTarget targetBodyPart;
        public MatchTargetWeightMask weightMask; public float startNormalizedTime, targetNormalizedTime;
    }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath, m_Short, m_Tag; internal float m_Normalized, m_Length, m_Speed; internal bool m_Loop;
        public int fullPathHash => m_FullPath;
        public int shortNameHash => m_Short;
        public int nameHash => m_FullPath;
        public int tagHash => m_Tag;
        public float normalizedTime => m_Normalized;
        public float length => m_Length;
        /// <summary>
        /// speed and speedMultiplier are always 1 in this stub, where Unity reports the state's
        /// speed and its multiplier parameter.
        /// </summary>
        public float speed => m_Speed;
        public float speedMultiplier => 1f;
        public bool loop => m_Loop;
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_FullPath || h == m_Short; }
        public bool IsTag(string tag) => Animator.StringToHash(tag) == m_Tag;
    }

    public struct AnimatorTransitionInfo
    {
        internal int m_FullPath; internal float m_Normalized, m_Duration;
        public int fullPathHash => m_FullPath;
        public int nameHash => m_FullPath;
        /// <summary>
        /// userNameHash, anyState and IsUserName give fixed values here, unlike Unity, which
        /// reports the transition's name and whether it started from Any State.
        /// </summary>
        public int userNameHash => 0;
        public float normalizedTime => m_Normalized;
        public float duration => m_Duration;
        public bool anyState => false;
        public bool IsName(string name) => Animator.StringToHash(name) == m_FullPath;
        public bool IsUserName(string name) => false;
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip; internal float m_Weight;
        public AnimationClip clip => m_Clip;
        public float weight => m_Weight;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    public class Animator : Behaviour
    {
        sealed class Layer
        {
            public int shortHash, fullHash, prevShort, prevFull;
            public float start, startNorm, prevStart, prevNorm, fadeStart, fadeDuration, weight;
        }

        public RuntimeAnimatorController runtimeAnimatorController;
        public bool applyRootMotion;
        public AnimatorUpdateMode updateMode;
        public AnimatorCullingMode cullingMode;
        public float speed = 1f;
        public bool keepAnimatorControllerStateOnDisable;
        public bool fireEvents = true;
        public bool logWarnings = true;

        readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        readonly HashSet<int> m_Triggers = new HashSet<int>();
        readonly List<Layer> m_Layers = new List<Layer> { new Layer { weight = 1f } };
        readonly List<StateMachineBehaviour> m_Behaviours = new List<StateMachineBehaviour>();
        readonly Dictionary<AvatarIKGoal, Vector3> m_IKPos = new Dictionary<AvatarIKGoal, Vector3>();
        readonly Dictionary<AvatarIKGoal, Quaternion> m_IKRot = new Dictionary<AvatarIKGoal, Quaternion>();
        readonly Dictionary<AvatarIKGoal, float> m_IKPosW = new Dictionary<AvatarIKGoal, float>();
        readonly Dictionary<AvatarIKGoal, float> m_IKRotW = new Dictionary<AvatarIKGoal, float>();
        float m_ManualTime;

        // ---- stand-in records a test can read (not Unity API) ----
        /// <summary>Every trigger set, in order (hashes), even if later reset.</summary>
        public readonly List<int> standInTriggersSet = new List<int>();
        public MatchTargetRecord? standInLastMatchTarget;
        public Vector3 standInLookAtPosition;
        /// <summary>x = weight, y = bodyWeight, z = headWeight, w = eyesWeight of the last SetLookAtWeight.</summary>
        public Vector4 standInLookAtWeight;
        /// <summary>Registers a behaviour that GetBehaviour(s) returns, as one placed on a state of the controller.</summary>
        public void AddStandInBehaviour(StateMachineBehaviour behaviour) => m_Behaviours.Add(behaviour);

        public static int StringToHash(string name) => NameHash.Of(name);

        float Now => (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time) + m_ManualTime;
        /// <summary>Advances the animator's clock by deltaTime (as a manual evaluation would).</summary>
        public void Update(float deltaTime) => m_ManualTime += deltaTime;
        public void Rebind() { m_Floats.Clear(); m_Ints.Clear(); m_Bools.Clear(); m_Triggers.Clear(); m_Layers.Clear(); m_Layers.Add(new Layer { weight = 1f }); }

        // ---- parameters ----
        public void SetFloat(string name, float value) => m_Floats[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => m_Floats[id] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(StringToHash(name), value, dampTime, deltaTime);
        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            float cur = GetFloat(id);
            m_Floats[id] = dampTime <= 0f ? value : cur + (value - cur) * Mathf.Clamp01(deltaTime / (dampTime + deltaTime));
        }
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => m_Floats.TryGetValue(id, out var v) ? v : 0f;
        public void SetInteger(string name, int value) => m_Ints[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => m_Ints[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => m_Ints.TryGetValue(id, out var v) ? v : 0;
        public void SetBool(string name, bool value) => m_Bools[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => m_Bools[id] = value;
        /// <summary>As Unity, also reads a trigger: true while it is set.</summary>
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => (m_Bools.TryGetValue(id, out var v) && v) || m_Triggers.Contains(id);
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) { m_Triggers.Add(id); standInTriggersSet.Add(id); }
        public void ResetTrigger(string name) => m_Triggers.Remove(StringToHash(name));
        public void ResetTrigger(int id) => m_Triggers.Remove(id);

        // ---- layers and states ----
        Layer LayerAt(int layer)
        {
            // Any index creates the missing layers, so layerCount grows when a higher layer is
            // asked for; Unity's layers come from the controller and do not grow this way.
            if (layer < 0) layer = 0;
            while (m_Layers.Count <= layer) m_Layers.Add(new Layer());
            return m_Layers[layer];
        }
        public int layerCount => m_Layers.Count;
        /// <summary>
        /// Fixed names here; Unity returns the layer names set in the controller.
        /// </summary>
        public string GetLayerName(int layer) => layer == 0 ? "Base Layer" : "Layer " + layer;
        public void SetLayerWeight(int layer, float weight) => LayerAt(layer).weight = weight;
        public float GetLayerWeight(int layer) => LayerAt(layer).weight;

        void Enter(int layer, string name, int hash, float normalizedTime, float fadeSeconds)
        {
            Layer l = LayerAt(layer);
            if (name == null) name = NameHash.NameOf(hash);
            int shortH = hash, fullH = hash;
            if (name != null)
            {
                int dot = name.LastIndexOf('.');
                shortH = StringToHash(dot >= 0 ? name.Substring(dot + 1) : name);
                fullH = StringToHash(dot >= 0 ? name : GetLayerName(layer < 0 ? 0 : layer) + "." + name);
            }
            float now = Now;
            var cur = Info(l, false, now);
            l.prevShort = cur.m_Short; l.prevFull = cur.m_FullPath; l.prevNorm = cur.m_Normalized; l.prevStart = now;
            l.shortHash = shortH; l.fullHash = fullH;
            l.start = now; l.startNorm = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            l.fadeStart = now; l.fadeDuration = Mathf.Max(0f, fadeSeconds);
            isMatchingTarget = false;
        }

        float LengthOf(int shortHash)
        {
            var clip = ClipOf(shortHash);
            return clip != null && clip.length > 0f ? clip.length : 1f;
        }
        AnimationClip ClipOf(int shortHash)
        {
            if (runtimeAnimatorController == null) return null;
            foreach (var c in runtimeAnimatorController.animationClips)
                if (c != null && StringToHash(c.name) == shortHash) return c;
            return null;
        }

        AnimatorStateInfo Info(Layer l, bool next, float now)
        {
            bool fading = now < l.fadeStart + l.fadeDuration;
            if (next && !fading) return default;
            bool prev = fading && !next;
            int s = prev ? l.prevShort : l.shortHash, f = prev ? l.prevFull : l.fullHash;
            float len = LengthOf(s);
            float norm = (prev ? l.prevNorm : l.startNorm) + (now - (prev ? l.prevStart : l.start)) * speed / len;
            return new AnimatorStateInfo { m_Short = s, m_FullPath = f, m_Normalized = norm, m_Length = len, m_Speed = 1f, m_Loop = ClipOf(s)?.isLooping ?? false };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => Info(LayerAt(layerIndex), false, Now);
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => Info(LayerAt(layerIndex), true, Now);
        public bool IsInTransition(int layerIndex) { var l = LayerAt(layerIndex); return Now < l.fadeStart + l.fadeDuration; }
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
        {
            var l = LayerAt(layerIndex);
            if (!IsInTransition(layerIndex)) return default;
            return new AnimatorTransitionInfo { m_FullPath = l.fullHash, m_Duration = l.fadeDuration, m_Normalized = (Now - l.fadeStart) / l.fadeDuration };
        }
        AnimatorClipInfo[] Clips(AnimatorStateInfo s)
        {
            if (s.m_Short == 0 && s.m_FullPath == 0) return new AnimatorClipInfo[0];
            // A state that matches no clip of the controller by name gets a placeholder clip named
            // after it and given the state's length, which Unity does not do: it returns the clips
            // of the state's motion.
            var clip = ClipOf(s.m_Short) ?? AnimationClip.Placeholder(NameHash.NameOf(s.m_Short), s.m_Length);
            return new[] { new AnimatorClipInfo { m_Clip = clip, m_Weight = 1f } };
        }
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => Clips(GetCurrentAnimatorStateInfo(layerIndex));
        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) => Clips(GetNextAnimatorStateInfo(layerIndex));

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Enter(layer, stateName, 0, normalizedTime, 0f);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => Enter(layer, null, stateNameHash, normalizedTime, 0f);
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity) => Enter(layer, stateName, 0, float.IsNegativeInfinity(fixedTime) ? fixedTime : fixedTime / LengthOf(StringToHash(stateName)), 0f);
        public void PlayInFixedTime(int stateNameHash, int layer = -1, float fixedTime = float.NegativeInfinity) => Enter(layer, null, stateNameHash, float.IsNegativeInfinity(fixedTime) ? fixedTime : fixedTime / LengthOf(stateNameHash), 0f);
        /// <summary>The duration is a fraction of the current state's length, as Unity's.</summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
            => Enter(layer, stateName, 0, normalizedTimeOffset, normalizedTransitionDuration * CurrentLength(layer));
        /// <summary>
        /// In these cross-fades normalizedTransitionTime is ignored, where Unity uses it to start
        /// the transition partway through.
        /// </summary>
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
            => Enter(layer, null, stateHashName, normalizedTimeOffset, normalizedTransitionDuration * CurrentLength(layer));
        /// <summary>
        /// normalizedTransitionTime is ignored here too, unlike Unity.
        /// </summary>
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
            => Enter(layer, stateName, 0, fixedTimeOffset / LengthOf(StringToHash(stateName)), fixedTransitionDuration);
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
            => Enter(layer, null, stateHashName, fixedTimeOffset / LengthOf(stateHashName), fixedTransitionDuration);
        float CurrentLength(int layer) => GetCurrentAnimatorStateInfo(layer < 0 ? 0 : layer).m_Length;

        // ---- behaviours ----
        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            foreach (var b in m_Behaviours) if (b is T t) return t;
            return null;
        }
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            var l = new List<T>();
            foreach (var b in m_Behaviours) if (b is T t) l.Add(t);
            return l.ToArray();
        }

        // ---- root motion (none is computed: the root is the transform) ----
        public Vector3 rootPosition { get => transform.position; set => transform.position = value; }
        public Quaternion rootRotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>
        /// deltaPosition, deltaRotation, velocity and angularVelocity are fixed at zero or identity
        /// here, where Unity derives them from the animated root motion.
        /// </summary>
        public Vector3 deltaPosition => Vector3.zero;
        public Quaternion deltaRotation => Quaternion.identity;
        public Vector3 velocity => Vector3.zero;
        public Vector3 angularVelocity => Vector3.zero;
        /// <summary>
        /// Setting bodyPosition or bodyRotation does nothing here; in Unity it moves the body
        /// during the IK pass.
        /// </summary>
        public Vector3 bodyPosition { get => transform.position; set { } }
        public Quaternion bodyRotation { get => transform.rotation; set { } }
        public bool hasRootMotion => false;

        // ---- IK and target matching (recorded) ----
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) => m_IKPos[goal] = goalPosition;
        public Vector3 GetIKPosition(AvatarIKGoal goal) => m_IKPos.TryGetValue(goal, out var v) ? v : transform.position;
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) => m_IKRot[goal] = goalRotation;
        public Quaternion GetIKRotation(AvatarIKGoal goal) => m_IKRot.TryGetValue(goal, out var v) ? v : transform.rotation;
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) => m_IKPosW[goal] = value;
        public float GetIKPositionWeight(AvatarIKGoal goal) => m_IKPosW.TryGetValue(goal, out var v) ? v : 0f;
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) => m_IKRotW[goal] = value;
        public float GetIKRotationWeight(AvatarIKGoal goal) => m_IKRotW.TryGetValue(goal, out var v) ? v : 0f;
        public void SetLookAtPosition(Vector3 lookAtPosition) => standInLookAtPosition = lookAtPosition;
        /// <summary>
        /// clampWeight is not kept, and nothing is turned toward the target as Unity's IK pass
        /// would turn it.
        /// </summary>
        public void SetLookAtWeight(float weight, float bodyWeight = 0f, float headWeight = 1f, float eyesWeight = 0f, float clampWeight = 0.5f)
            => standInLookAtWeight = new Vector4(weight, bodyWeight, headWeight, eyesWeight);

        public bool isMatchingTarget { get; private set; }
        /// <summary>
        /// Always recorded and flagged here, where Unity ignores the call while the animator is in
        /// a transition; the flag stays set until InterruptMatchTarget or the next Play or
        /// CrossFade, whereas Unity clears it once targetNormalizedTime is reached.
        /// </summary>
        public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime = 1f)
        {
            standInLastMatchTarget = new MatchTargetRecord
            {
                matchPosition = matchPosition, matchRotation = matchRotation, targetBodyPart = targetBodyPart,
                weightMask = weightMask, startNormalizedTime = startNormalizedTime, targetNormalizedTime = targetNormalizedTime
            };
            isMatchingTarget = true;
        }
        /// <summary>
        /// completeMatch is ignored; Unity, given true, moves the object to the target before it
        /// stops matching.
        /// </summary>
        public void InterruptMatchTarget(bool completeMatch = true) => isMatchingTarget = false;
    }
}
