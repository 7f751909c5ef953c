/*
 * Drives a chain of coroutines in which every play first cancels any pending delay and any running
 * loop, so at most one delayed start and one loop are alive at a time. The outer PlayRoutine
 * starts the subclass loop as its own coroutine and waits on it, which is why both are tracked and
 * stopped. Riders are gathered by a sphere overlap and kept in a list until released. Subclasses
 * call the FX methods around their movement: start, then per-frame speed updates, then end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

/// <summary>
/// Base of the objects that play forward and back when triggered (scene events, levers, plates,
/// other scripts). PlayForward/PlayReverse (optionally delayed) stop whatever is running and start
/// the subclass's loop; when it ends, CompleteForward raises OnForwardComplete and CompleteReverse
/// is the subclasses' hook.
/// Also carries riders and the movement sound / MoverFX hooks.
/// </summary>
public abstract class TriggeredObject : MonoBehaviour
{
    /// <summary>
    /// These plain delegates are subscribed from code, unlike the serialized OnForwardComplete.
    /// They fire when a play actually starts, after any delay, not when it is requested.
    /// </summary>
    public delegate void TriggerEvent();

    public TriggerEvent OnPlayForward;
    public TriggerEvent OnPlayReverse;
    public TriggerEvent OnBounce;

    [Tooltip("Scene wiring: invoked when a forward movement has finished (e.g. a crane's return).")]
    public ObjectEvent OnForwardComplete;

    [Header("Audio & VFX Settings")]
    public ObjectMovementFX.SubstanceType movementSounds;

    [Header("Rider Settings")]
    public bool acceptsRiders = false;
    public bool overrideSearchCenter = false;
    public Transform riderSearchCenterTransform;
    public Vector3 riderLocalSearchCenter = Vector3.zero;
    public float riderSearchRadius = 1f;
    [Tooltip("If true, only riders at or above the search center are grabbed.")]
    public bool riderOnlySearchTop = true;
    public bool drawRiderGizmo = true;

    protected InteractiveObject _InteractiveObject;
    protected Collider[] _nearbyColliders;
    protected List<Rider> _riders = new List<Rider>();

    protected MoverFX[] _moverFXObjects;
    protected ObjectMovementFX.SubstanceFXGroup _substanceGroup;
    protected PlaySoundResult _movementSoundLoop;

    private IEnumerator _delayRoutine;
    private IEnumerator _playRoutine;
    private IEnumerator _playLoop;

    protected virtual void Awake()
    {
        // Collected once here, so MoverFX children added later are not driven by the FX methods.
        _moverFXObjects = GetComponentsInChildren<MoverFX>();
        for (int i = 0; i < _moverFXObjects.Length; i++)
        {
            _moverFXObjects[i].Initialize();
        }
    }

    // PLAYING
    public virtual void PlayForward(float delay = 0f)
    {
        Play(true, delay);
    }

    public virtual void PlayReverse(float delay = 0f)
    {
        Play(false, delay);
    }

    void Play(bool forward, float delay)
    {
        // A newer request always wins. A pending delayed start is dropped even if this one has no
        // delay, so PlayForward(2) followed by PlayReverse() plays only the reverse.
        if (_delayRoutine != null)
        {
            StopCoroutine(_delayRoutine);
            _delayRoutine = null;
        }

        if (delay > 0f)
        {
            _delayRoutine = DelayedStart(forward, delay);
            StartCoroutine(_delayRoutine);
        }
        else if (forward)
        {
            StartForward();
        }
        else
        {
            StartReverse();
        }
    }

    IEnumerator DelayedStart(bool forward, float delay)
    {
        yield return new WaitForSeconds(delay);
        // Cleared so the field only ever holds a wait that is still pending.
        _delayRoutine = null;
        if (forward)
        {
            StartForward();
        }
        else
        {
            StartReverse();
        }
    }

    protected virtual void StartForward()
    {
        // Stopping first means a forward started mid-reverse abandons the reverse loop without
        // calling CompleteReverse.
        StopPlaying();
        if (OnPlayForward != null)
        {
            OnPlayForward();
        }
        _playRoutine = PlayRoutine(true);
        StartCoroutine(_playRoutine);
    }

    protected virtual void StartReverse()
    {
        StopPlaying();
        if (OnPlayReverse != null)
        {
            OnPlayReverse();
        }
        _playRoutine = PlayRoutine(false);
        StartCoroutine(_playRoutine);
    }

    IEnumerator PlayRoutine(bool forward)
    {
        _playLoop = forward ? PlayForwardLoop() : PlayReverseLoop();
        // Unity runs the nested loop as an independent coroutine, so stopping _playRoutine alone
        // would leave it running; StopPlaying therefore stops _playLoop too.
        yield return StartCoroutine(_playLoop);
        // The fields are cleared before the completion hooks run, so a hook that starts a new play
        // does not try to stop this routine.
        _playRoutine = null;
        _playLoop = null;

        if (forward)
        {
            CompleteForward();
        }
        else
        {
            CompleteReverse();
        }
    }

    /// <summary>
    /// A new play replaces the running one; the old loop never reaches its end.
    /// </summary>
    void StopPlaying()
    {
        if (_playRoutine != null)
        {
            StopCoroutine(_playRoutine);
            _playRoutine = null;
        }
        if (_playLoop != null)
        {
            StopCoroutine(_playLoop);
            _playLoop = null;
        }
    }

    /// <summary>
    /// The default loops end at once, so a subclass that overrides neither still gets an immediate
    /// CompleteForward or CompleteReverse.
    /// </summary>
    protected virtual IEnumerator PlayForwardLoop()
    {
        yield break;
    }

    protected virtual IEnumerator PlayReverseLoop()
    {
        yield break;
    }

    protected virtual void CompleteForward()
    {
        if (OnForwardComplete != null)
        {
            OnForwardComplete.Invoke();
        }
    }

    protected virtual void CompleteReverse()
    {
    }

    /// <summary>
    /// Cancels without completing: neither CompleteForward nor CompleteReverse runs, and riders are
    /// left as they are.
    /// </summary>
    public virtual void ResetObject()
    {
        if (_delayRoutine != null)
        {
            StopCoroutine(_delayRoutine);
            _delayRoutine = null;
        }
        StopPlaying();
    }

    // RIDERS
    public virtual void GrabRiders()
    {
        // TransformDirection rotates the local offset but ignores scale. With an unrotated center
        // at (0, 2, 0) and an offset of (0, 1, 0), the sphere is centred at (0, 3, 0).
        Transform center = overrideSearchCenter && riderSearchCenterTransform != null ? riderSearchCenterTransform : transform;
        Vector3 searchCenter = center.position + center.TransformDirection(riderLocalSearchCenter);
        _nearbyColliders = Physics.OverlapSphere(searchCenter, riderSearchRadius);

        for (int i = 0; i < _nearbyColliders.Length; i++)
        {
            // A body with several colliders appears here several times; the Contains check below
            // keeps it from being added twice.
            Rigidbody body = _nearbyColliders[i].attachedRigidbody;
            // Only bodies count, and never this object's own.
            if (body == null || body.gameObject == gameObject)
            {
                continue;
            }
            // Compares the body's pivot height, not its collider bounds, with the sphere centre.
            if (riderOnlySearchTop && body.transform.position.y < searchCenter.y)
            {
                continue;
            }

            Rider rider = body.GetComponent<Rider>();
            if (rider != null && rider.canRide && !_riders.Contains(rider))
            {
                _riders.Add(rider);
                // Riders are attached to the search centre transform, which is the object itself
                // unless overridden.
                rider.Ride(center);
            }
        }
    }

    public virtual void ReleaseRiders()
    {
        for (int i = 0; i < _riders.Count; i++)
        {
            _riders[i].Release();
        }
        // Every rider is released before the list is cleared, so none is left attached when it is
        // emptied.
        _riders.Clear();
    }

    public void GrabRidersConditionally(Condition c)
    {
        if (c.IsMet())
        {
            GrabRiders();
        }
    }

    public void ReleaseRidersConditionally(Condition c)
    {
        if (c.IsMet())
        {
            ReleaseRiders();
        }
    }

    protected bool HasRiders()
    {
        return _riders.Count > 0;
    }

    /// <summary>
    /// Riders carrying a goal (e.g. a car that must be brought somewhere) re-check it as they move.
    /// </summary>
    protected void UpdateRiderGoals()
    {
        for (int i = 0; i < _riders.Count; i++)
        {
            _riders[i].UpdateGoal();
        }
    }

    // FX (as ConnectedObject)
    protected void PlayFXOnMovementStart()
    {
        for (int i = 0; i < _moverFXObjects.Length; i++)
        {
            _moverFXObjects[i].ResetPosition();
            _moverFXObjects[i].StartMovement();
        }
        // A loop still playing is stopped first so loops never stack.
        if (_movementSoundLoop != null)
        {
            _movementSoundLoop.ActingVariation.Stop();
            _movementSoundLoop = null;
        }
        if (movementSounds != ObjectMovementFX.SubstanceType.None)
        {
            _substanceGroup = ObjectMovementFX.GetSoundGroup(movementSounds);
            // The group is stored with the loop so PlayFXOnMovement can map speed onto its ranges.
            // With SubstanceType None no loop plays, and later updates only touch the MoverFX.
            _movementSoundLoop = ObjectMovementFX.PlayMovementLoop(transform, movementSounds);
        }
    }

    protected void PlayFXOnMovement(float normalizedSpeed)
    {
        for (int i = 0; i < _moverFXObjects.Length; i++)
        {
            _moverFXObjects[i].AssignNormalizedSpeed(normalizedSpeed);
        }
        if (_movementSoundLoop != null)
        {
            // Both values map normalizedSpeed linearly from the group's minimum to its maximum.
            // With a range of 500 to 5000 Hz, a speed of 0.5 gives 500 + 0.5 × 4500 = 2750 Hz, and
            // the cast truncates any fraction. Speeds outside 0..1 are not clamped.
            _movementSoundLoop.ActingVariation.LowPassFilter.cutoffFrequency = (int)(normalizedSpeed * (_substanceGroup.maxMovementHertz - _substanceGroup.minMovementHertz) + _substanceGroup.minMovementHertz);
            _movementSoundLoop.ActingVariation.AdjustVolume(normalizedSpeed * (_substanceGroup.maxMovementVolume - _substanceGroup.minMovementVolume) + _substanceGroup.minMovementVolume);
        }
    }

    protected void PlayFXOnMovementEnd()
    {
        for (int i = 0; i < _moverFXObjects.Length; i++)
        {
            _moverFXObjects[i].EndMovement();
        }
        // Clearing the handle stops PlayFXOnMovement from adjusting a stopped variation.
        if (_movementSoundLoop != null)
        {
            _movementSoundLoop.ActingVariation.Stop();
            _movementSoundLoop = null;
        }
    }
}
