/*
 * Moves a cart-like object along one of several spline tracks while the player drags it, following
 * where the reticle meets the interaction plane. Awake turns the lockable locations' distances
 * into alphas, and Start registers with the MineCartTrack and places the object on its starting
 * track. InteractionStart picks a lerp speed and enables SplineFollow. InteractionLoop then, each
 * frame, checks junctions, works out whether the reticle lies ahead of or behind the object along
 * the track, and advances progress by an amount scaled by how far the player drags. Every progress
 * change goes through SetProgress, which clamps the step, feeds SplineFollow and turns the object
 * along the spline; on cancel, InteractionCancelled eases the object onto a lockable location if
 * one is in range.
 */
using UnityEngine;
using System.Collections;
using System;
using DG.Tweening;
using EasyEditor;

[RequireComponent(typeof(SplineFollow))]
public class PlayerSplineMover : PlayerInteractiveObject
{
    #region Serializable Structs
    /// <summary>
    /// A place on one track where the object settles when released. The inspector takes distances
    /// in track units, and Init stores them as alphas during Awake.
    /// </summary>
    [System.Serializable]
    public class LockableLocation
    {
        /// <summary>
        /// Index into SplineFollow.Targets, compared against TrackDef.index.
        /// </summary>
        public int trackIndex;
        /// <summary>
        /// Distance along the track; dividing it by the track's curve length gives lockAlpha.
        /// </summary>
        public float lockPosition;

        [Range(0, -5)]
        public float minLockDistance;

        [Range(0, 5)]
        public float maxLockDistance;

        public InteractiveObject.InteractionEvent OnPositionSettled;

        /// <summary>
        /// Derived values written by Init and only shown in the inspector.
        /// </summary>
        [ReadOnly]
        public float lockAlpha;
        [ReadOnly]
        public float minLockAlpha;
        [ReadOnly]
        public float maxLockAlpha;

        /// <summary>
        /// The min and max arguments are offsets added to lockAlpha, not absolute bounds. For
        /// lockPosition 4, min -1 and max 2 on a 20-unit track, this receives 0.2, -0.05 and 0.1
        /// and stores a window of 0.15 to 0.3.
        /// </summary>
        public void Init(float lockAlpha, float minLockAlpha, float maxLockAlpha)
        {
            this.lockAlpha = lockAlpha;
            this.minLockAlpha = lockAlpha + minLockAlpha;
            this.maxLockAlpha = lockAlpha + maxLockAlpha;
        }

        [Inspector]
        public void SetLockPositionToTrackEnd()
        {

        }
    }

    /// <summary>
    /// Groups the results of a nearest-point search on a path.
    /// </summary>
    [System.Serializable]
    public struct NearestPointData
    {
        public MegaShape path;
        public Vector3 nearestPoint;
        public int nearestPointKnot;
        public Vector3 nearestPointTangent;
        public float nearestPointAlpha;
        public float sqrDistToNearestPoint;
    }
    #endregion

    /// <summary>
    /// Chooses how GetInteractionPlane orients the drag plane.
    /// </summary>
    public enum InteractionPlane
    {
        Horizontal,
        Vertical
    }

    private SplineFollow _SplineFollow;
    /// <summary>
    /// The track whose SplineFollow target has weight 1; it is only changed through
    /// SetCurrentTrack.
    /// </summary>
    private TrackDef _currentTrack;

    // Rotation and kid-riding lerp control
    public bool overrideLerpSpeed;

    /// <summary>
    /// Used as lerpSpeed when someone other than the kid starts an interaction and
    /// overrideLerpSpeed is set.
    /// </summary>
    [Visibility("overrideLerpSpeed", true)]
    public float defaultOverrideLerpSpeed = 1.5f;

    [Visibility("overrideLerpSpeed", true)]
    public float kidRideOverrideLerpSpeed = 1f;

    [Inspector(group = "Mine Cart Track")]
    [Message(messageType = EasyEditor.MessageType.Warning, text = "For this object, make sure the handles' UP vectors are pointing outward from the object.")]
    public MineCartTrack MineCartTrack;

    /// <summary>
    /// Visibility names its method as a string, so renaming HasMineCartTrackAssigned or
    /// TrackAssignedAndMoveAtStart breaks these inspector conditions without a compile error.
    /// </summary>
    [Visibility(method = "HasMineCartTrackAssigned")]
    public bool moveToStartingPositionOnStart = true;

    [Visibility(method = "TrackAssignedAndMoveAtStart")]
    public int startingTrackIndex;

    /// <summary>
    /// Absolute alpha on the starting track, applied through SetProgress with a hard override.
    /// </summary>
    [Visibility(method = "TrackAssignedAndMoveAtStart")]
    [Range(0, 1)]
    public float startingAlpha;

    public bool faceForwardAlongSpline = true;

    [Visibility("faceForwardAlongSpline", true)]
    [Range(-1, 1)]
    public float lookAheadDistance = 0.3f;

    [Inspector(group = "Alignment Properties")]
    public InteractionPlane interactionPlane;

    /// <summary>
    /// One Plane reused and reset by each GetInteractionPlane call.
    /// </summary>
    private Plane _interactionPlane;

    private Vector3 _vectorToPlayer;
    private Vector3 _lateralVectorToPlayer;
    private Vector3 _directionToReticle;
    private Vector3 _directionToSplinePoint;
    private float _sqrDistToReticle;

    [Inspector(group = "Lockable Locations")]
    public LockableLocation[] lockableLocations;

    /// <summary>
    /// Current absolute alpha, kept in 0..1; SetProgress is the only method that writes it.
    /// </summary>
    private float _splineProgress;
    /// <summary>
    /// The progress SetProgress applied last time; the per-frame step limit is measured from it.
    /// </summary>
    private float _lastSplineProgress;

    private Vector3 _velocity = Vector3.zero;

    /// <summary>
    /// Gap between the nearest-point alpha and the signed progress. Zero means no movement this
    /// frame, and it also stops SetProgress from turning the object.
    /// </summary>
    private float _progressDirection;

    /// <summary>
    /// Cleared after a junction switch, and set again by Invoke after _trackSwitchCooldownTime.
    /// </summary>
    private bool _canSwitchTracks = true;

    private float _trackSwitchCooldownTime = 0.3f;
    /// <summary>
    /// Progress must come within this much alpha of a junction's connection point to switch tracks.
    /// </summary>
    private float _trackSwitchDistance = 0.006f;

    /// <summary>
    /// Base lerpSpeed. A riding kid multiplies it by _kidRideSpeedMultiplier, which gives 1.4.
    /// </summary>
    private float _defaultLerpSpeed = 1.75f;
    private float _kidRideSpeedMultiplier = 0.8f;

    private float _speed;

    private Vector3 _lastPos;
    private float _clampedDeltaSplineProgress;

    private float _alpha;

    private Vector3 _nearestWorldPosTangent = Vector3.zero;
    private Quaternion _lookRotation;

    private Vector3 _nearestWorldPos;
    private int _nearestWorldPosKnot;
    private float _nearestWorldPosAlpha;

    protected override void Awake()
    {
        base.Awake();

        _interactionPlane = new Plane();

        _SplineFollow = GetComponentInChildren<SplineFollow>(true);

        // A bad inspector index is pulled into the range of Targets; 5 with three targets becomes
        // 2.
        startingTrackIndex = Mathf.Clamp(startingTrackIndex, 0, _SplineFollow.Targets.Count - 1);

        lerpSpeed = _defaultLerpSpeed;
        _maxSpeed = 6.8f;

        // Must run after _SplineFollow is found, because it reads each target's shape length.
        InitLockableLocations();
    }

    protected override void Start()
    {
        base.Start();

        MineCartTrack.RegisterSplineMover(this);
        PlaceOnStartingTrack();
    }

    /// <summary>
    /// Back on its starting track at its starting place, as at Start (the base only restores the
    /// pose saved in Awake).
    /// </summary>
    public override void ResetObject()
    {
        base.ResetObject();
        PlaceOnStartingTrack();
    }

    /// <summary>
    /// SplineFollow is enabled only while placing, then disabled, so the object moves along the
    /// path only while an interaction has it enabled.
    /// </summary>
    private void PlaceOnStartingTrack()
    {
        SetCurrentTrack(MineCartTrack.trackPieces[startingTrackIndex]);
        SetMovingAlongPath(true);

        if (moveToStartingPositionOnStart)
        {
            MoveToStartingLocation();
        }

        SetMovingAlongPath(false);
    }

    /// <summary>
    /// lerpSpeed is chosen in four ways: the kid override, or 1.75 × 0.8 = 1.4 when the kid rides;
    /// otherwise the default override or 1.75. SplineFollow is then enabled for InteractionLoop.
    /// </summary>
    protected override void InteractionStart()
    {
        base.InteractionStart();

        if (KidIsOnThis())
        {
            if (overrideLerpSpeed)
            {
                lerpSpeed = kidRideOverrideLerpSpeed;
            }
            else
            {
                lerpSpeed = _defaultLerpSpeed * _kidRideSpeedMultiplier;
            }

            Kid.instance.Controller.OnMovedByPlatform(isMinecart);
        }
        else
        {
            // Override lerp speed if desired
            if (overrideLerpSpeed)
            {
                lerpSpeed = defaultOverrideLerpSpeed;
            }
            else
            {
                lerpSpeed = _defaultLerpSpeed;
            }
        }

        StartMoverFX();
        SetMovingAlongPath(true);

    }

    /// <summary>
    /// Disabling SplineFollow here stops the path from driving the transform; InteractionCancelled
    /// handles settling.
    /// </summary>
    public override void CancelInteraction()
    {
        base.CancelInteraction();
        SetMovingAlongPath(false);
    }

    /// <summary>
    /// _lastPos is seeded before the loop so the first velocity is measured from the object's start
    /// position.
    /// </summary>
    protected override IEnumerator InteractionLoop()
    {
        _lastPos = transform.position;

        while (HasGoal() && completable ? !_Goal.IsSatisfied() : true)
        {
            while (KidBlockingMovement())
            {
                yield return null;
            }
            while (IsBlocked())
            {
                // While blocked by a door, the block lifts once the drag from the handle to the
                // reticle points against the door's forward direction.
                if (_currentDoor != null)
                {
                    _directionToReticle = ReticleManager.instance.GetInteractionPlaneEntryPoint() - _closestHandle.transform.position;

                    if (Mathf.Sign(Vector3.Dot(_directionToReticle, _currentDoor.forward)) < 0)
                    {
                        SetBlocked(false);
                        break;
                    }

                    yield return null;
                }
            }

            // Super ultra hard to explain bandage for untimely Goal satisfaction all to hell this is dumb why is Unity like this.
            if (!completable && HasGoal()) _Goal.IsSatisfied();

            // Movement is computed at the end of the frame, after the reticle and handles have
            // updated.
            yield return new WaitForEndOfFrame();

            // Junctions are checked first so that this frame's look-ahead uses the track switched
            // to.
            CheckJunctions();

            // The position of the car plus a small look-ahead
            Vector3 aheadPos = GetWorldPositionAlongCurve(_currentTrack.track, _splineProgress + 0.1f);

            // Vector representing the direction that the character needs to move to move along the path
            Vector3 directionOfMovement = aheadPos - transform.position;
            
            // Vector between the cart and the next interactive point on the plane
            _directionToReticle = ReticleManager.instance.GetInteractionPlaneEntryPoint() - _closestHandle.transform.position;
            // +1 when the reticle lies ahead along the track and -1 when it lies behind;
            // Mathf.Sign returns 1 for zero.
            float movementDirectionSign = Mathf.Sign(Vector3.Dot(directionOfMovement, _directionToReticle));

            // The results land in the _nearestWorldPos fields through the ref arguments; only the
            // alpha is used next.
            _nearestWorldPos = _currentTrack.track.FindNearestPointWorld(aheadPos * movementDirectionSign, 10, ref _nearestWorldPosKnot, ref _nearestWorldPosTangent, ref _nearestWorldPosAlpha);

            // For example, a nearest alpha of 0.42 against progress 0.40 with sign +1 gives 0.02.
            // Anything under 0.0001 counts as standing still.
            _progressDirection = _nearestWorldPosAlpha - (_splineProgress * movementDirectionSign);

            // If the projected point is the same as the nearest point, return 0 and stop
            if (Mathf.Abs(_progressDirection) < 0.0001f)
            {
                _progressDirection = 0;
                SetCurrentSpeed(0);
            }
            // Otherwise
            else
            {
                Debug.DrawRay(transform.position, transform.forward * _progressDirection * 3, Color.blue, Time.deltaTime);
                
                // Set the vector to reticle to the one projected onto the moving direction, to ignore any motion not in that direction
                _directionToReticle = Vector3.Project(_directionToReticle, directionOfMovement * movementDirectionSign);
                Debug.DrawRay(_closestHandle.transform.position, _directionToReticle, Color.magenta, Time.deltaTime);

                // Get the square magnitude between the player and the reticle
                _sqrDistToReticle = _directionToReticle.sqrMagnitude;

                // Speed scales with drag length: InverseLerp maps the squared reticle distance to
                // 0..1 of _sqrInteractionDragMaxDist. At half that distance with lerpSpeed 1.75,
                // the speed is 0.875 units per second, which on a 35-unit track is 0.025 alpha per
                // second, times deltaTime. SetProgress caps the step again.
                IncrementProgress(ConvertDistanceToAlphaDelta(lerpSpeed * movementDirectionSign * Mathf.InverseLerp(0, _sqrInteractionDragMaxDist, _sqrDistToReticle), _currentTrack.track) * Time.deltaTime);

                // This is the total velocity, which is just...
                _velocity = (transform.position - _lastPos) / Time.deltaTime;

                // Get the speed from the magnitude of the velocity, Pythagorean style
                SetCurrentSpeed(_velocity.magnitude);

                // Store the last position for the next frame
                _lastPos = transform.position;

                UpdateMoverFX();
            }

        }
    }

    /// <summary>
    /// If progress lies inside a lockable window on the current track, this eases the object there,
    /// re-checks the goal, releases riders and fires OnPositionSettled. Otherwise it only releases
    /// riders. Both paths then stop platform movement, effects and sound.
    /// </summary>
    protected override IEnumerator InteractionCancelled()
    {
        LockableLocation lockLocation = GetClosestLockableLocation();

        if (lockLocation != null)
        {
            // OverrideProgress receives each tweened value and bypasses the per-frame step limit.
            Tweener moveTween = DOVirtual.Float(_splineProgress, lockLocation.lockAlpha, 0.25f, OverrideProgress)
                .SetEase(Ease.OutQuint);

            // Speed-based, the 0.25 becomes alpha per second instead of a duration, so covering
            // 0.1 alpha takes about 0.4 s.
            moveTween.SetSpeedBased();

            while (moveTween.IsPlaying())
            {
                yield return new WaitForEndOfFrame();

                if (HasGoal()) _Goal.IsSatisfied();
            }

            // Snapping exactly to lockAlpha means the final position doesn't depend on the tween's
            // last frame.
            OverrideProgress(lockLocation.lockAlpha);

            if (HasGoal()) _Goal.IsSatisfied();

            if (acceptsRiders && autoReleaseRiders) ReleaseRiders();

            if (lockLocation.OnPositionSettled != null)
                lockLocation.OnPositionSettled();

        }
        else
        {
            if (acceptsRiders && autoReleaseRiders) ReleaseRiders();

            yield return null;
        }

        Kid.instance.Controller.PlatformMovementStopped();
        ClearKidParent();

        StopMoverFX();

        if (_movementSoundLoop != null)
        {
            // The movement sound coroutine is stopped only when a sound loop exists.
            StopCoroutine(_movementRoutine);
            _movementSoundLoop.ActingVariation.Stop();
        }

        SetCanBeSelected(true);
        SetBlocked(false);

    }

    /// <summary>
    /// Returns the first location in array order whose track is current and whose window holds the
    /// progress, so the earlier entry wins when windows overlap. Returns null when none match.
    /// </summary>
    LockableLocation GetClosestLockableLocation()
    {
        for (int i = 0; i < lockableLocations.Length; ++i)
        {
            if (lockableLocations[i].trackIndex == _currentTrack.index)
            {
                // Relative alpha is (alpha + offset) × modifier; 0.3 with offset 0 and modifier 1
                // stays 0.3.
                float relativeAlpha = ConvertAbsoluteAlphaToRelative(_splineProgress, _SplineFollow.Targets[_currentTrack.index]);
                if (relativeAlpha >= lockableLocations[i].minLockAlpha && relativeAlpha <= lockableLocations[i].maxLockAlpha)
                    return lockableLocations[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Moves to the other track of any active junction on the current track once progress is within
    /// 0.006 alpha of its connection point. Does nothing during the cooldown.
    /// </summary>
    private void CheckJunctions()
    {
        if (!_canSwitchTracks)
            return;

        for (int i = 0; i < MineCartTrack.junctions.Count; i++)
        {
            if (MineCartTrack.junctions[i].ContainsTrack(_currentTrack) &&
                MineCartTrack.junctions[i].connectionActive &&
                Mathf.Abs(_splineProgress - MineCartTrack.junctions[i].GetConnectionAlphaByTrackIndex(_currentTrack.index)) <= _trackSwitchDistance)
            {
                TrackDef newTrack = MineCartTrack.junctions[i].GetOtherConnectionPoint(_currentTrack).trackDef;
                SetCurrentTrack(newTrack);
                // A hard override, because the new track's connection alpha has no relation to the
                // old progress and must not be step-limited.
                SetProgress(MineCartTrack.junctions[i].GetConnectionAlphaByTrackIndex(newTrack.index), true);
                // Without the cooldown, the next frame would find the object at the same junction
                // on the new track and switch it straight back.
                SetCanSwitchTracks(false);
                // Invoke looks the method up by name, so renaming SetCanSwitchTracksTrue breaks
                // the cooldown silently.
                Invoke("SetCanSwitchTracksTrue", _trackSwitchCooldownTime);
            }
        }
    }

    /// <summary>
    /// The only method that moves the object along the track. It clamps to 0..1 and, unless
    /// hardOverride is set, limits the change from _lastSplineProgress. It then pushes the value to
    /// SplineFollow and turns the object along the track.
    /// </summary>
    private void SetProgress(float val, bool hardOverride = false)
    {
        _splineProgress = Mathf.Clamp01(val);

        if (!hardOverride)
        {
            // The step from the last applied progress is capped at lerpSpeed * deltaTime. At 1.4
            // and 60 fps that is about 0.023 alpha per frame.
            _clampedDeltaSplineProgress = Mathf.Clamp(_splineProgress - _lastSplineProgress, -(lerpSpeed * Time.deltaTime), (lerpSpeed * Time.deltaTime));

            _splineProgress = _lastSplineProgress + _clampedDeltaSplineProgress;
            _splineProgress = Mathf.Clamp01(_splineProgress);
        }

        _SplineFollow.Alpha = _splineProgress;
        // Called directly so the transform is already placed when the facing code below reads its
        // position and forward.
        _SplineFollow.MoveAlongSpline();

        // Facing forward along the spline
        if (faceForwardAlongSpline)
        {
            // If the progress has actually changed at all
            if (!Mathf.Approximately(_progressDirection, 0))
            {
                // Finds the track point nearest a spot lookAheadDistance in front of the object,
                // shifted by the SplineFollow offset.
                _nearestWorldPos = _currentTrack.track.FindNearestPointWorld(transform.position + transform.forward * lookAheadDistance, 10, ref _nearestWorldPosKnot, ref _nearestWorldPosTangent, ref _nearestWorldPosAlpha) + _SplineFollow.offset;

                // If the nearest point is at the start or end of the path, give us some wiggle room, otherwise it's gonna whip out when it maxes
                if (Mathf.Approximately(_nearestWorldPosAlpha, 0) || Mathf.Approximately(_nearestWorldPosAlpha, 1))
                {
                    // Adding transform.forward keeps the look vector from collapsing when the
                    // object sits on the track end it is nearest to.
                    _lookRotation = Quaternion.LookRotation(_nearestWorldPos - transform.position + transform.forward);
                }
                else
                {
                    _lookRotation = Quaternion.LookRotation(_nearestWorldPos - transform.position);
                }

                // A factor of 20 × deltaTime turns about a third of the remaining angle per frame
                // at 60 fps.
                transform.rotation = Quaternion.Slerp(transform.rotation, _lookRotation, 20 * Time.deltaTime);
            }
        }

        // Recorded for both kinds of call, so the next step limit counts from wherever a hard
        // override left the object.
        _lastSplineProgress = _splineProgress;
    }

    private void OverrideProgress(float val)
    {
        SetProgress(val, true);
    }

    private void IncrementProgress(float amount)
    {
        SetProgress(_splineProgress + amount);
    }

    /// <summary>
    /// Mirrors progress without the step limit; 0.3 becomes 0.7.
    /// </summary>
    public void OverrideOneMinusProgress()
    {
        SetProgress(1f - _splineProgress, true);
    }

    /// <summary>
    /// Builds the plane through the closest handle that the reticle is projected onto during a
    /// drag.
    /// </summary>
    public override Plane GetInteractionPlane()
    {
        // Get the vector from the handle to the player
        _vectorToPlayer = PlayerInput.instance.transform.position - _closestHandle.transform.position;

        // Get the vector from the handle to the player, projected onto the horizontal plane (for cars)
        _lateralVectorToPlayer = Vector3.ProjectOnPlane(_vectorToPlayer, Vector3.up);

        if (interactionPlane == InteractionPlane.Horizontal)
        {
            // If the character is close to the same plane, use the handle's as the orientation
            if (Mathf.Abs(PlayerInput.instance.transform.position.y - transform.position.y) < 1)
            {
                _interactionPlane.SetNormalAndPosition(_closestHandle.transform.up, _closestHandle.transform.position);
            }
            // If they're really far apart, use the horizon for the orientation instead
            else
            {
                _interactionPlane.SetNormalAndPosition(Vector3.up, _closestHandle.transform.position);
            }
        }
        else
        // Make the orientation orthogonal to the player
        {
            // A vertical plane facing the player horizontally.
            _interactionPlane.SetNormalAndPosition(_lateralVectorToPlayer.normalized, _closestHandle.transform.position);
        }

        return _interactionPlane;
    }

    /// <summary>
    /// After SetCurrentTrack or MoveToStartingLocation, exactly one target has weight 1 and the
    /// rest 0.
    /// </summary>
    private void SetPathWeight(int pathIndex, float weight)
    {
        _SplineFollow.Targets[pathIndex].Weight = weight;
    }

    /// <summary>
    /// Gives the starting track full weight, places the object at startingAlpha, and aims it at a
    /// point lookAheadDistance further along the curve.
    /// </summary>
    private void MoveToStartingLocation()
    {
        for (int i = 0; i < _SplineFollow.Targets.Count; i++)
        {
            SetPathWeight(i, 0);
        }

        SetPathWeight(startingTrackIndex, 1);
        SetProgress(startingAlpha, true);

        if (faceForwardAlongSpline)
        {
            // For example, a lookAheadDistance of 0.3 on a 30-unit track adds 0.01 alpha.
            float facingAtAlpha = startingAlpha + ConvertDistanceToAlphaDelta(lookAheadDistance, _SplineFollow.Targets[startingTrackIndex].shape);
            facingAtAlpha = (facingAtAlpha + _SplineFollow.Targets[startingTrackIndex].offset) * _SplineFollow.Targets[startingTrackIndex].modifier;
            Vector3 forward = _SplineFollow.Targets[startingTrackIndex].shape.transform.TransformPoint(_SplineFollow.Targets[startingTrackIndex].shape.InterpCurve3D(0, facingAtAlpha, true));

            transform.LookAt(forward);
        }
    }

    /// <summary>
    /// SplineFollow drives the transform only while enabled: InteractionStart turns it on and
    /// CancelInteraction turns it off.
    /// </summary>
    public void SetMovingAlongPath(bool val)
    {
        _SplineFollow.enabled = val;
    }

    /// <summary>
    /// trackDef.index is used directly as the SplineFollow target index.
    /// </summary>
    void SetCurrentTrack(TrackDef trackDef)
    {
        _currentTrack = trackDef;

        for(int i = 0; i < _SplineFollow.Targets.Count; i++) SetPathWeight(i, 0);

        SetPathWeight(trackDef.index, 1);
    }

    public TrackDef GetCurrentTrack()
    {
        return _currentTrack;
    }

    public float GetSplineProgress()
    {
        return _splineProgress;
    }

    void SetCanSwitchTracks(bool val)
    {
        _canSwitchTracks = val;
    }

    void SetCanSwitchTracksTrue()
    {
        SetCanSwitchTracks(true);
    }

    /// <summary>
    /// Precomputes each location's alphas from its track's curve length as it is at Awake.
    /// </summary>
    void InitLockableLocations()
    {
        for (int i = 0; i < lockableLocations.Length; ++i)
        {
            lockableLocations[i].Init(ConvertDistanceToAlphaDelta(lockableLocations[i].lockPosition, _SplineFollow.Targets[lockableLocations[i].trackIndex].shape), ConvertDistanceToAlphaDelta(lockableLocations[i].minLockDistance, _SplineFollow.Targets[lockableLocations[i].trackIndex].shape), ConvertDistanceToAlphaDelta(lockableLocations[i].maxLockDistance, _SplineFollow.Targets[lockableLocations[i].trackIndex].shape));
            if (lockableLocations[i].trackIndex == 1) Debug.LogWarning("Track length: " + _SplineFollow.Targets[lockableLocations[i].trackIndex].shape.GetCurveLength(0));
        }
    }

    /// <summary>
    /// A Door-tagged trigger stores the door and blocks movement; InteractionLoop lifts the block
    /// when the drag points away from the door.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Door"))
            return;

        _currentDoor = other.transform;
        SetBlocked(true);
    }

    
    #region Editor Stuffs

    /// <summary>
    /// Draws, for the editor, an orange sphere at each lock position, cyan dots every 0.2 units
    /// across its window, and a magenta cube at the starting position. Locations whose track index
    /// is out of range are skipped.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        SplineFollow _SplineFollow = GetComponent<SplineFollow>();

        if (lockableLocations != null && lockableLocations.Length > 0)
        {
            for (int i = 0; i < lockableLocations.Length; i++)
            {
                if (lockableLocations[i].trackIndex < _SplineFollow.Targets.Count && lockableLocations[i].trackIndex >= 0)
                {
                    float lockAlpha = ConvertDistanceToAlphaDelta(lockableLocations[i].lockPosition, _SplineFollow.Targets[lockableLocations[i].trackIndex].shape);
                    lockAlpha = ConvertAbsoluteAlphaToRelative(lockAlpha, _SplineFollow.Targets[lockableLocations[i].trackIndex]);

                    Gizmos.color = new Color(1, 0.5f, 0);
                    Gizmos.DrawSphere(GetWorldPositionAlongCurve(_SplineFollow.Targets[lockableLocations[i].trackIndex].shape, lockAlpha), 0.2f);

                    float alphaDelta = ConvertDistanceToAlphaDelta(0.2f, _SplineFollow.Targets[lockableLocations[i].trackIndex].shape);
                    // Counts the 0.2-unit steps that fit in maxLockDistance; 1.0 gives 5 dots.
                    int iterations = Mathf.FloorToInt(ConvertDistanceToAlphaDelta(lockableLocations[i].maxLockDistance, _SplineFollow.Targets[lockableLocations[i].trackIndex].shape) / alphaDelta);

                    Gizmos.color = Color.cyan;

                    for (int j = 0; j < iterations; j++)
                    {
                        Gizmos.DrawSphere(GetWorldPositionAlongCurve(_SplineFollow.Targets[lockableLocations[i].trackIndex].shape, lockAlpha + alphaDelta * j), 0.1f);
                    }

                    // Abs is needed because minLockDistance is negative.
                    iterations = Mathf.FloorToInt(Mathf.Abs(ConvertDistanceToAlphaDelta(lockableLocations[i].minLockDistance, _SplineFollow.Targets[lockableLocations[i].trackIndex].shape)) / alphaDelta);

                    for (int j = 0; j < iterations; j++)
                    {
                        Gizmos.DrawSphere(GetWorldPositionAlongCurve(_SplineFollow.Targets[lockableLocations[i].trackIndex].shape, lockAlpha - alphaDelta * j), 0.1f);
                    }

                }
            }
        }

        if (!HasMineCartTrackAssigned())
            return;

        int trackIndex = Mathf.Clamp(startingTrackIndex, 0, _SplineFollow.Targets.Count - 1);

        Gizmos.color = Color.magenta;

        float targetAlpha = ConvertAbsoluteAlphaToRelative(startingAlpha, _SplineFollow.Targets[trackIndex]);
        Gizmos.DrawCube(_SplineFollow.Targets[trackIndex].shape.transform.TransformPoint(_SplineFollow.Targets[trackIndex].shape.InterpCurve3D(0, targetAlpha, true)), Vector3.one * 0.25f);
    }

    /// <summary>
    /// Draws the rider search sphere around the override transform if one is set, otherwise around
    /// this object.
    /// </summary>
    void OnDrawGizmos()
    {
        if (Application.isPlaying)
        {
            if (acceptsRiders && drawRiderGizmo)
            {
                Gizmos.color = new Color(1, .5f, 0);

                if (overrideSearchCenter && riderSearchCenterTransform != null)
                    Gizmos.DrawWireSphere(riderSearchCenterTransform.position + riderSearchCenterTransform.TransformDirection(riderLocalSearchCenter), riderSearchRadius);
                else
                    Gizmos.DrawWireSphere(transform.position + transform.TransformDirection(riderLocalSearchCenter), riderSearchRadius);
            }
        }
        else
        {
            Transform _transform = GetComponent<Transform>();

            if (acceptsRiders && drawRiderGizmo)
            {
                Gizmos.color = new Color(1, .5f, 0);

                if (overrideSearchCenter && riderSearchCenterTransform != null)
                    Gizmos.DrawWireSphere(riderSearchCenterTransform.position + riderSearchCenterTransform.TransformDirection(riderLocalSearchCenter), riderSearchRadius);
                else
                    Gizmos.DrawWireSphere(_transform.position + _transform.TransformDirection(riderLocalSearchCenter), riderSearchRadius);
            }
        }
    }

    /// <summary>
    /// Samples curve 0 of the shape in local space and converts the point to world space.
    /// </summary>
    Vector3 GetWorldPositionAlongCurve(MegaShape spline, float alpha)
    {
        return spline.transform.TransformPoint(spline.InterpCurve3D(0, alpha, true));
    }

    float ConvertAbsoluteAlphaToRelative(float absoluteAlpha, MegaPathTarget target)
    {
        return (absoluteAlpha + target.offset) * target.modifier;
    }

    /// <summary>
    /// Inverse of ConvertAbsoluteAlphaToRelative: relative 0.6 with modifier 2 and offset 0.1 gives
    /// 0.2. Returns -1 when the modifier is about zero.
    /// </summary>
    float ConvertRelativeAlphaToAbsolute(float relativeAlpha, MegaPathTarget target)
    {
        if (!Mathf.Approximately(target.modifier, 0))
            return relativeAlpha / target.modifier - target.offset;

        return -1;
    }

    /// <summary>
    /// Divides by the length of curve 0; 3 units on a 60-unit track gives 0.05. A null spline gives
    /// 0.
    /// </summary>
    float ConvertDistanceToAlphaDelta(float distance, MegaShape spline)
    {
        if (spline == null)
            return 0;

        return distance / spline.GetCurveLength(0);
    }

    float ConvertAlphaDeltaToDistance(float alphaDelta, MegaShape spline)
    {
        return alphaDelta * spline.GetCurveLength(0);
    }

    bool HasMineCartTrackAssigned()
    {
        return MineCartTrack != null;
    }

    bool TrackAssignedAndMoveAtStart()
    {
        return HasMineCartTrackAssigned() && moveToStartingPositionOnStart;
    }

    /// <summary>
    /// Inspector button for edit time. It fetches SplineFollow itself because Awake hasn't run, and
    /// sets the alpha directly instead of going through SetProgress.
    /// </summary>
    [Visibility(method = "HasMineCartTrackAssigned")]
    [Inspector(group = "Mine Cart Track")]
    void MoveToStartLocation()
    {
        SplineFollow _SplineFollow = GetComponent<SplineFollow>();

        for (int i = 0; i < _SplineFollow.Targets.Count; i++)
        {
            _SplineFollow.Targets[i].Weight = 0;
        }

        int trackIndex = Mathf.Clamp(startingTrackIndex, 0, _SplineFollow.Targets.Count - 1);

        _SplineFollow.Targets[trackIndex].Weight = 1;

        _SplineFollow.Alpha = startingAlpha;
        _SplineFollow.MoveAlongSpline();

        if (faceForwardAlongSpline)
        {
            float facingAtAlpha = startingAlpha + ConvertDistanceToAlphaDelta(lookAheadDistance, _SplineFollow.Targets[trackIndex].shape);
            facingAtAlpha = ConvertAbsoluteAlphaToRelative(facingAtAlpha, _SplineFollow.Targets[trackIndex]);
            Vector3 forward = _SplineFollow.Targets[trackIndex].shape.transform.TransformPoint(_SplineFollow.Targets[trackIndex].shape.InterpCurve3D(0, facingAtAlpha, true));

            Transform _transform = GetComponent<Transform>();
            _transform.LookAt(forward);
        }
    }

    /// <summary>
    /// Inspector button that logs the curve length of the target at debugTrackIndex, using
    /// rich-text colour tags.
    /// </summary>
    [Inspector(group = "Lockable Locations")]
    void GetTrackLength()
    {
        SplineFollow _SplineFollow = GetComponent<SplineFollow>();
        MegaShape shape = _SplineFollow.Targets[debugTrackIndex].shape;

        if (shape != null)
        {
            float trackLength = shape.GetCurveLength(0);
            Debug.Log("Length of Track <color=yellow>" + shape.gameObject.name + "</color> " +
            "at index " + debugTrackIndex + " is <color=cyan>" + trackLength + "</color>. Value has been copied to your clipboard.");
        }
    }

    public int debugTrackIndex;

    #endregion Editor
}
