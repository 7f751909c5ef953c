/*
 * Moves a scene object in step with one or more goals, and plays movement effects while a linked
 * interactive object is held. Awake caches the transform and the child MoverFX components, and
 * sizes the per-goal progress array. OnEnable subscribes to each goal's progress event and to the
 * grab and release events of the interactive objects those goals expose. Each progress event
 * recomputes the average progress into _totalProgress; subclasses read it after calling the base
 * method and use it to drive their own motion. Grabbing starts the effects and the sound loop,
 * releasing ends them, and speed updates in between scale the loop's filter and volume.
 */
using UnityEngine;
using System;
using DarkTonic.MasterAudio;
using System.Collections.Generic;

public abstract class ConnectedObject : MonoBehaviour {

    /// <summary>
    /// Hides the inherited transform property. Awake fills it, so subclasses must call base.Awake
    /// before they use it.
    /// </summary>
    [HideInInspector]
    public Transform transform;
    [Tooltip("Each goal will have an equal contribution to this object's movement.")]
    public GoalDef[] goals;
    /// <summary>
    /// Holds one entry per goals element, in the same order. It is sized in Awake.
    /// </summary>
    protected float[] _goalsProgress;
    protected float _totalProgress;
    [Header("Audio & VFX Settings")]
    public ObjectMovementFX.SubstanceType substanceType;
    public ObjectMovementFX.SubstanceType movementSounds;
    protected MoverFX[] _moverFXObjects;
    protected bool _hasMoverFX;
    /// <summary>
    /// Sound ranges for the current movement sound. They are fetched when a loop starts and read by
    /// PlayFXOnMovement.
    /// </summary>
    protected ObjectMovementFX.SubstanceFXGroup _substanceGroup;
    protected Coroutine _movementRoutine;
    protected PlaySoundResult _movementSoundLoop;
    /// <summary>
    /// Filled once, on the first enable that finds the list empty, and reused on later enables.
    /// </summary>
    protected List<PlayerInteractiveObject> _interactiveObjects = new List<PlayerInteractiveObject>();


    protected virtual void Awake()
    {
        transform = GetComponent<Transform>();
        _moverFXObjects = GetComponentsInChildren<MoverFX>();
        if (_moverFXObjects != null) {
            _hasMoverFX = true;
            for (int i = 0; i < _moverFXObjects.Length; i++) {
                _moverFXObjects[i].Initialize();
            }
        }
        _goalsProgress = new float[goals.Length];
    }

    protected virtual void OnEnable()
    {
        for (int i = 0; i < goals.Length; i++) {
            goals[i].goal.OnProgressUpdated += OnProgressUpdated;
        }
        if (_interactiveObjects.Count == 0) {
            PopulateInteractiveObjectsList();
        }
        if (_interactiveObjects.Count > 0) {
            for (int i = 0; i < _interactiveObjects.Count; i++) {
                _interactiveObjects[i].OnObjectGrab += MovementStart;
                _interactiveObjects[i].OnObjectRelease += MovementEnd;
            }
        }
    }

    protected virtual void OnDisable()
    {
        // Mirrors OnEnable, so each subscription added there is removed while the object is
        // disabled.
        for (int i = 0; i < goals.Length; i++) {
            goals[i].goal.OnProgressUpdated -= OnProgressUpdated;
        }
        if (_interactiveObjects.Count > 0) {
            for (int i = 0; i < _interactiveObjects.Count; i++) {
                _interactiveObjects[i].OnObjectGrab -= MovementStart;
                _interactiveObjects[i].OnObjectRelease -= MovementEnd;
            }
        }
    }

    void PopulateInteractiveObjectsList()
    {
        for (int i = 0; i < goals.Length; i++) {
            PlayerInteractiveObject interactiveObject = goals[i].goal.GetInteractiveObject();
            // Goals that share an interactive object add it only once, so its grab and release
            // handlers are not subscribed twice.
            if (interactiveObject != null && !_interactiveObjects.Contains(interactiveObject)) {
                _interactiveObjects.Add(interactiveObject);
            }
        }
    }

    /// <summary>
    /// The event's own goal and value are ignored. Progress is re-read from every goal, using each
    /// entry's goalIndex.
    /// </summary>
    protected virtual void OnProgressUpdated(Goal g, float progress)
    {
        float progressSum = 0;
        for (int i = 0; i < goals.Length; i++) {
            _goalsProgress[i] = goals[i].goal.GetProgress(goals[i].goalIndex);
            progressSum += goals[i].goal.GetProgress(goals[i].goalIndex);
            
        }
        if (_interactiveObjects != null && _interactiveObjects.Count > 0 && _interactiveObjects[0] != null) {
            // Only the first interactive object's speed drives the effects.
            PlayFXOnMovement(_interactiveObjects[0].GetNormalizedSpeed());
        }
        // Example: two goals at 0.5 and 1.0 give a total of 0.75.
        _totalProgress = progressSum / goals.Length;
        
        
    }

    protected void MovementStart()
    {
        // When the player character stands on this object or one of its children, it is told via
        // OnMovedByPlatform(false) and its attention target is cleared as motion starts.
        if (KidIsOnThis()) {
            Kid.instance.Controller.OnMovedByPlatform(false);
            Kid.instance.Controller.SetAttentionTarget(null);
        }
        PlayFXOnMovementStart();
    }

    protected void MovementEnd()
    {
        if (KidIsOnThis()) {
            Kid.instance.Controller.PlatformMovementStopped();
        }
        PlayFXOnMovementEnd();
    }

    protected bool KidIsOnThis()
    {
        GameObject groundObj = Kid.instance.Controller.GetCurrentGroundObject();
        if (!groundObj) {
            return false;
        }
        // True when the ground object is this transform or any descendant of it.
        return groundObj.transform.IsChildOf(transform);
    }

    public virtual void PlayFXOnMovementStart()
    {
        if (_hasMoverFX) {
            for (int i = 0; i < _moverFXObjects.Length; i++) {
                _moverFXObjects[i].ResetPosition();
                _moverFXObjects[i].StartMovement();
            }
        }
        // A loop that is still playing is stopped first, so repeated grabs do not stack loops.
        if (_movementSoundLoop != null) {
            _movementSoundLoop.ActingVariation.Stop();
        }
        if (movementSounds != ObjectMovementFX.SubstanceType.None) {
            _substanceGroup = ObjectMovementFX.GetSoundGroup(movementSounds);
            _movementSoundLoop = ObjectMovementFX.PlayMovementLoop(transform, movementSounds);
        }
    }

    public virtual void PlayFXOnMovementEnd()
    {
        if (_hasMoverFX) {
            for (int i = 0; i < _moverFXObjects.Length; i++) {
                _moverFXObjects[i].EndMovement();
            }
        }
        if (_movementSoundLoop != null) {
            _movementSoundLoop.ActingVariation.Stop();
        }
    }

    public virtual void PlayFXOnMovement(float normalizedSpeed)
    {
        if (_hasMoverFX) {
            for (int i = 0; i < _moverFXObjects.Length; i++) {
                _moverFXObjects[i].AssignNormalizedSpeed(normalizedSpeed);
            }
        }
        if (_movementSoundLoop != null) {
            // Speed maps linearly between the group's min and max. For example, min 500 Hz, max
            // 5000 Hz and speed 0.5 give a cutoff of 2750 Hz, truncated to an int. Volume uses the
            // same mapping.
            _movementSoundLoop.ActingVariation.LowPassFilter.cutoffFrequency = (int)(normalizedSpeed * (_substanceGroup.maxMovementHertz - _substanceGroup.minMovementHertz) + _substanceGroup.minMovementHertz);
            _movementSoundLoop.ActingVariation.AdjustVolume(normalizedSpeed * (_substanceGroup.maxMovementVolume - _substanceGroup.minMovementVolume) + _substanceGroup.minMovementVolume);
        }
    }
    
    [Serializable]
    public class GoalDef
    {
        public Goal goal;
        /// <summary>
        /// Index passed to the goal's GetProgress, which selects the progress value this entry
        /// reads.
        /// </summary>
        public int goalIndex;
    }
}
