/*
 * Turns the object about the axis from rotationParameters while the player drags its handle, keeps
 * a signed rotation amount clamped to the min/max range, and on release eases the object into the
 * nearest precomputed lockable orientation. Awake precomputes those orientations and detaches the
 * base object, and Start then applies the starting offset. The base class drives the coroutines:
 * InteractionLoop runs while the handle is held and InteractionCancelled runs after release. Both
 * share _lastRot and _rotationAmount so the tracked amount moves in step with the transform. Kid
 * controller events block selection while the kid stands on a rotator whose axis is not vertical.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DarkTonic.MasterAudio;
using EasyEditor;

public class PlayerRotator : PlayerInteractiveObject {

	/// <summary>
	/// Each Message attribute names a validation method near the end of the class that returns true
	/// for the bad configuration its text describes.
	/// </summary>
	[Message(text = "Min Rotation Amount must always be less than or equal to zero.", messageType = MessageType.Error, method = "IsMinRotGreaterThanZero")]
	[Message(text = "Max Rotation Amount must always be greater than or equal to zero.", messageType = MessageType.Error, method = "IsMaxRotLessThanZero")]
	public RotationParameters rotationParameters;
	// If this number is less than or equal to zero, the object will have free movement with no lockable orientations.
	[Tooltip("If this number is less than or equal to zero, the object will have free movement with no lockable orientations.")]
	[Message(messageType = MessageType.Warning, text = "Lockable orientations cannot equal 1. It will be assumed that you mean 0.", method = "IsLockableOrientationsEqualToOne")]
	[Message(messageType = MessageType.Error, method = "CheckOrientationCount", text = "If neither of the rotation limits equal 0 and your lockable orienatations count is greather than 0, you need to have a minimum of 3 lockable orientations.")]
	public int lockableOrientationsCount = 4;

	// If toggled, a small force will be used to accelerate the object until it reaches its next lockable orientation.
	public bool accelerateOnRelease = false;
	private float _settlingSpeed = 1.0f;
	// Event to run when object settles into any orientation.
	[SerializeField]
	public InteractionEvent OnOrientationSettledAny;
	// Event array to run when object settles into place
	[SerializeField]
	public InteractionEvent[] OnOrientationSettled;
	// The count of orientations counter-clockwise to the object's initial rotation
	private int _negativeOrientationsCount = 1;
	// The count of orientations clockwise to the object's initial rotation
	private int _positiveOrientationsCount = 1;

	/// <summary>
	/// ConfigureOffset clamps this into [minRotationAmount, maxRotationAmount] at Start; for
	/// example, with a range of -90 to 90, an offset of 120 becomes 90. The clamped value also
	/// becomes the initial rotation amount.
	/// </summary>
	[EasyEditor.Message(text = "startingRotationOffset must be within the object's min/max rotation range. Value will be clamped.", messageType = MessageType.Warning, method = "IsStartingOffsetOutsideRotationRange")]
	public float startingRotationOffset = 0.0f;
	/// <summary>
	/// Rotation after the starting offset is applied, computed once in ConfigureOffset.
	/// </summary>
	private Quaternion _startOffsetRot;

	public ParticleSystem pivotVFX;
	private float _angleDeltaClickDistance = 10.0f;

	// When toggled, this rotator can be moved with the kid on it.
	private bool _canRotateWithKidOnPlatform = true;
	/// <summary>
	/// When true, the base object's layer reflects which orientation the rotator settled in; see
	/// the end of InteractionCancelled.
	/// </summary>
	[Tooltip("Toggle base object's layer between ground and obstacle when orientation is changed.")]
	public bool setBaseGroundOnOrient = true;
	[Tooltip("If set, this object will not move with the rest of the mover.")]
	public Transform baseObject;

	/// <summary>
	/// The base goal cast to its rotation type in Awake, only when a goal exists.
	/// </summary>
	private RotationAmountGoal _RotationGoal;

	//Internal Variables
	private Vector3 _projectedObjectPos;
	/// <summary>
	/// Local Euler angles captured in Awake, before the starting offset is applied in Start.
	/// </summary>
	private Vector3 _startRotation;

	// Object's current amount of rotation. Used for goals, script conditions, etc.
	private float _rotationAmount;
	/// <summary>
	/// _lastRot holds the rotation at the end of the previous step, so each frame's change can be
	/// measured against it.
	/// </summary>
	private Quaternion _lastRot, _newRot;
	/// <summary>
	/// Rebuilt every frame of InteractionLoop by CalculateInteractionPlane and returned by
	/// GetInteractionPlane.
	/// </summary>
	private Plane _interactionPlane;
	private Vector3 _vectorToPlayer;
	private float _angleBetweenPlayerAndAxis;
	private Vector3 _lateralAxis;
	private float _angleBetweenOrientations;
	/// <summary>
	/// World rotations built once in Awake from the rotation at that time; index 0 is always that
	/// starting rotation. It is allocated only when lockableOrientationsCount is greater than 1.
	/// </summary>
	private Quaternion[] _lockableOrientations;
	private float _negativeAngleDelta;
	private float _positiveAngleDelta;
	private float _lastAngle;
	/// <summary>
	/// Guards LockFromKid and UnlockFromKid so selection is disabled and re-enabled only once per
	/// stay on the platform.
	/// </summary>
	private bool _hasKidOnPlatform = false;
	private Coroutine _unlockRoutine;

	protected override void Awake() {
		base.Awake();
		if (baseObject != null) {
			// Moving the base object to this object's parent keeps it from turning with the
			// rotator.
			baseObject.transform.parent = transform.parent;
			if (setBaseGroundOnOrient) {
				// Passing false puts the base object on the obstacle layer until a non-starting
				// orientation is reached.
				SetBaseGroundLayerRecursively(false);
			}
		}
		_interactionType = PlayerInteractiveObject.Type.Rotator;
		// Tells the reticle which axis and space the drag is locked to.
		_reticleAxisLockSpace = rotationParameters.rotationSpace;
		_reticleAxisLock = rotationParameters.rotationAxis;

        if (pivotVFX != null)
        {
            // A copy of the particle prefab is parented at the pivot and kept silent until an
            // interaction starts.
            pivotVFX = (Instantiate(pivotVFX) as ParticleSystem).gameObject.GetComponent<ParticleSystem>();
            pivotVFX.transform.SetParent(transform);
            pivotVFX.transform.localPosition = Vector3.zero;
            pivotVFX.EnableEmission(false);
        }

		if (HasGoal()) {
			_RotationGoal = (RotationAmountGoal)_Goal;
			// The goal gets the same parameters object, so it judges progress against the same
			// range.
			_RotationGoal.SetRotationParameters(rotationParameters);
		}

		_startRotation = transform.localEulerAngles;
		rotationParameters.InitParameters(transform);
		// The dot product's magnitude is 1 only when the rotation axis is vertical. Only such a
		// rotator may turn with the kid on it; any other axis is blocked while the kid stands on
		// it.
		_canRotateWithKidOnPlatform = Mathf.Approximately(Mathf.Abs(Vector3.Dot(rotationParameters.GetRotationAxis(), Vector3.up)), 1.0f);
		// Orientations are computed before Start applies the starting offset, so the offset does
		// not shift the stops.
		CalculateOrientations();
		// Estimates the top speed in degrees per second from one Slerp step toward a half turn.
		// For example, with lerpSpeed 5 and deltaTime 0.02, the factor is 0.1, giving an 18° step
		// and 900°/s. The value depends on the frame time during Awake.
		_maxSpeed = (Quaternion.Angle(transform.rotation, Quaternion.Slerp(transform.rotation, (transform.rotation * Quaternion.AngleAxis(180f, rotationParameters.GetRotationAxis())), lerpSpeed * Time.deltaTime)) / Time.deltaTime);
	}

	private void ConfigureOffset() {
		// The offset is clamped so the tracked amount never starts outside the range.
		float angle = Mathf.Clamp(startingRotationOffset, rotationParameters.minRotationAmount, rotationParameters.maxRotationAmount);
		// Pre-multiplying turns the current rotation about the rotation axis by the clamped angle.
		_startOffsetRot = Quaternion.AngleAxis(angle, rotationParameters.GetRotationAxis()) * transform.rotation;
		_rotationAmount = angle;
		transform.rotation = _startOffsetRot;
		if (HasGoal()) {
			_Goal.IsSatisfied();
		}
	}

	protected override void OnEnable() {
		base.OnEnable();
		// Each subscription here has a matching removal in OnDisable, so repeated enabling does
		// not stack handlers.
		Kid.instance.Controller.OnClimbObject += LockFromKid;
		Kid.instance.Controller.OnStandingOnObject += LockFromKid;
		Kid.instance.Controller.OnLeaveObject += UnlockFromKid;
	}

	protected override void OnDisable() {
		base.OnDisable();
		Kid.instance.Controller.OnClimbObject -= LockFromKid;
		Kid.instance.Controller.OnStandingOnObject -= LockFromKid;
		Kid.instance.Controller.OnLeaveObject -= UnlockFromKid;
	}

	protected override void Start() {
		base.Start();
		ConfigureOffset();
	}

	// Called when the player interacts with an object
	protected override void InteractionStart() {
		base.InteractionStart();
		_projectedObjectPos = Vector3.ProjectOnPlane(transform.position, rotationParameters.GetRotationAxis());
	}

	// Called while the player is actively using an object
	protected override IEnumerator InteractionLoop() {
		_lastRot = transform.rotation;
		_newRot = transform.rotation;
        if (pivotVFX != null)
        {
            pivotVFX.EnableEmission(true);
            pivotVFX.SetEmissionRate(0);
        }

        if (RotatorHoverGuide.instance != null)
        {
            RotatorHoverGuide.instance.MatchRotatorBounds(this);
        }

		// The conditional binds to (HasGoal() && completable). The loop ends on its own only for a
		// completable goal once that goal is satisfied; in every other case it never ends by
		// itself.
		while (HasGoal() && completable ? !_Goal.IsSatisfied() : true) {
            // The rotator freezes, without measuring drag, for as long as the kid blocks movement.
            while (KidBlockingMovement())
            {
                yield return null;
            }
			float deltaTime = useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
			CalculateInteractionPlane();
			// Goals that cannot complete are still checked each frame, but they never end the
			// loop.
			if (!completable && HasGoal()) {
				_Goal.IsSatisfied();
			}

			// Handle and reticle positions are read after the frame ends, once both have been
			// updated.
			yield return new WaitForEndOfFrame();
		
			// Both directions are flattened onto the plane perpendicular to the axis, so the angle
			// between them measures only turning about that axis.
			Vector3 projectedHandleDirection = Vector3.ProjectOnPlane(_closestHandle.transform.position - this.transform.position, rotationParameters.GetRotationAxis());
			Vector3 projectedReticleDirection = Vector3.ProjectOnPlane(ReticleManager.instance.GetInteractionPlaneEntryPoint() - this.transform.position, rotationParameters.GetRotationAxis());
			// The cross product of two vectors in that plane points along plus or minus the
			// rotation axis, and its sign gives the drag direction.
			Vector3 axis = Vector3.Cross(projectedHandleDirection, projectedReticleDirection).normalized;
			// Each frame covers only a fraction of the gap between handle and reticle. For
			// example, a 40° gap with lerpSpeed 5 and deltaTime 0.02 gives about 4°.
			_newRot = Quaternion.Slerp(_lastRot, _lastRot * Quaternion.AngleAxis(Vector3.Angle(projectedHandleDirection, projectedReticleDirection), axis), lerpSpeed * deltaTime);
			float angle = Quaternion.Angle(_lastRot, _newRot);
			float rotDirection = Mathf.Sign(Vector3.Dot(axis,rotationParameters.GetRotationAxis()));

			if (Mathf.Approximately(angle, 360f))
            {
                angle = 0f;
            }
            // The returned value is the delta actually applied after clamping. For example, at an
            // amount of 85 with max 90, a request of +8 returns 5; at the limit the return is 0
            // and the object stops.
            angle = IncrementRotationAmount(angle * rotDirection);
			
            SetCurrentSpeed(Mathf.Abs(angle) / deltaTime);

            if (pivotVFX != null)
            {
                pivotVFX.SetEmissionRate(GetNormalizedSpeed() * 100);
            }

            // The axis already carries the direction, so the size of the clamped delta is enough
            // to rebuild the step.
            _newRot = Quaternion.AngleAxis(Mathf.Abs(angle), axis);
            // Pre-multiplying applies the step about the world-space axis, on top of the current
            // rotation.
            transform.rotation = _newRot * transform.rotation;
            _lastRot = transform.rotation;

            UpdateMoverFX();
		}
	}

	private float IncrementRotationAmount(float amount) {
		return SetRotationAmount(_rotationAmount+amount);
	}

	/// <summary>
	/// Clamps the new value to the range and returns the signed change from the old amount. For
	/// example, with range -90 to 90, going from -80 to -100 stores -90 and returns -10. Infinite
	/// bounds never clamp.
	/// </summary>
	private float SetRotationAmount(float val) {
		float deltaAmt = 0f;
		if ( val >= rotationParameters.maxRotationAmount) {
			deltaAmt = rotationParameters.maxRotationAmount - _rotationAmount;
			_rotationAmount = rotationParameters.maxRotationAmount;
		}
		else if ( val <= rotationParameters.minRotationAmount) {
			deltaAmt = rotationParameters.minRotationAmount - _rotationAmount;
			_rotationAmount = rotationParameters.minRotationAmount;
		}
		else {
			deltaAmt = val - _rotationAmount;
			_rotationAmount = val;
		}
		
        return deltaAmt;
	}

	/// <summary>
	/// Signed degrees from the initial rotation, including the starting offset.
	/// </summary>
	public float GetRotationAmount() {
		return _rotationAmount;
	}

	// Called when the player releases an object
	protected override IEnumerator InteractionCancelled() {
		Quaternion startRot = transform.rotation;
		int destinationIndex;
		Quaternion destinationOrientation = GetClosestOrientation(out destinationIndex);
		float startTime = useUnscaledTime ? Time.unscaledTime : Time.time;
		// The duration is the remaining angle divided by lerpSpeed × 100 degrees per second; for
		// example, 45° with lerpSpeed 5 takes 0.09 s. A zero angle skips the loop.
		float endTime = startTime + (Quaternion.Angle(transform.rotation, destinationOrientation) / (lerpSpeed * 100f));
		_lastRot = this.transform.rotation;
		if (!accelerateOnRelease) {
			while (( useUnscaledTime ? Time.unscaledTime : Time.time) < endTime) {
				yield return new WaitForEndOfFrame();
				_newRot = Quaternion.Slerp(startRot, destinationOrientation, Mathf.InverseLerp(startTime, endTime, useUnscaledTime ? Time.unscaledTime : Time.time));
				// The frame's change is measured as a quaternion difference from the last
				// rotation, so the rotation amount gets the same signed angle the transform
				// receives.
				Quaternion diff = _newRot * Quaternion.Inverse(_lastRot);
				float angle;
				Vector3 axis;
				diff.ToAngleAxis(out angle, out axis);
				Debug.DrawRay(transform.position, axis*5f, Color.cyan, 0.2f);
				IncrementRotationAmount(angle * Mathf.Sign(Vector3.Dot(axis, rotationParameters.GetRotationAxis())));
				transform.rotation = _newRot;
				_lastRot = this.transform.rotation;
				if (HasGoal()) {
					_Goal.IsSatisfied();
				}
			}
		} else {
			// The starting Slerp fraction comes from the release speed; any value below 0.002 is
			// replaced with 0.001 so the rotator still moves.
			float vel = _normalizedSpeed * 0.025f;
			if (vel < 0.002f) {
				vel = 0.001f;
			}
			bool rotatingToDestination = true;
			while (rotatingToDestination) {
				yield return new WaitForEndOfFrame();
				if (Quaternion.Angle(this.transform.rotation, destinationOrientation) < 0.05f) {
					_newRot = destinationOrientation;
					rotatingToDestination = false;
				} else {
					// Each frame the fraction grows by a factor of about 1 + 13 × deltaTime (about
					// 1.26 at 0.02 s), and it is applied from the current rotation, so the
					// approach speeds up until it is within 0.05°.
					vel = Mathf.Lerp(vel, vel*14f, Time.deltaTime);
					_newRot = Quaternion.Slerp(_lastRot, destinationOrientation, Mathf.Clamp01(vel));
				}
				Quaternion diff = _newRot * Quaternion.Inverse(_lastRot);
				float angle;
				Vector3 axis;
				diff.ToAngleAxis(out angle, out axis);
				Debug.DrawRay(transform.position, axis*5f, Color.cyan, 0.2f);
				IncrementRotationAmount(angle * Mathf.Sign(Vector3.Dot(axis, rotationParameters.GetRotationAxis())));
				transform.rotation = _newRot;
				_lastRot = this.transform.rotation;
				if (HasGoal()) {
					_Goal.IsSatisfied();
				}
			}
		}
		// The rotation left over after either loop is added to the amount, and the transform is
		// then snapped exactly onto the stop.
		Quaternion rotDiff = Quaternion.Inverse(this.transform.rotation) * destinationOrientation;
		float remainingAngle;
		Vector3 remainingAxis;
		rotDiff.ToAngleAxis(out remainingAngle, out remainingAxis);
        // ToAngleAxis can report about 360° when the two rotations match but carry opposite
        // quaternion signs, so that case counts as no turn.
        if (Mathf.Approximately(remainingAngle, 360f))
        {
            remainingAngle = 0f;
        }
        IncrementRotationAmount(remainingAngle * Mathf.Sign(Vector3.Dot(remainingAxis, rotationParameters.GetRotationAxis())));
		transform.rotation = destinationOrientation;
		_lastRot = this.transform.rotation;

		// Completion needs a completable rotator whose goal is satisfied; linked buddies then fire
		// their events only when every one of them is complete.
		if (HasGoal() && _Goal.IsSatisfied() && completable) {
            SetComplete(true);
            if (AllBuddiesComplete()) {
                CallCompletionEventForSelfAndBuddies();
			}
		}

		Debug.Log("Locked into place!");
		if (_movementSoundLoop != null) {
			StopCoroutine(_movementRoutine);
			_movementSoundLoop.ActingVariation.Stop(false);

		}
		Kid.instance.Controller.PlatformMovementStopped();
        if (OnOrientationSettledAny != null) OnOrientationSettledAny.Invoke();
        if (setBaseGroundOnOrient)
        {
            // Index 0 is the starting rotation, so the base object becomes ground only at any
            // other stop.
            SetBaseGroundLayerRecursively(destinationIndex > 0);
        }
		PlayOrientationSettledEvent(destinationIndex);

		if (acceptsRiders && autoReleaseRiders) {
			ReleaseRiders();
		}

        ClearKidParent();
        if (pivotVFX != null)
        {
            pivotVFX.EnableEmission(false);
        }
        StopMoverFX();
        if (RotatorHoverGuide.instance != null)
        {
            RotatorHoverGuide.instance.Stop();
        }

		// Selection comes back only after settling has fully finished.
		SetCanBeSelected(true);
	}

	private void PlayOrientationSettledEvent(int orientationIndex) {
		// An index outside the array, or a null entry, fires nothing.
		if (orientationIndex >= 0 && orientationIndex < OnOrientationSettled.Length) {
			if  (OnOrientationSettled[orientationIndex] != null) {
				OnOrientationSettled[orientationIndex].Invoke();
			}
		}
	}

    //Called when the player attempts to move an object that is not lockable
    protected override IEnumerator CantBeSelectedRoutine() {
		// Player control stays off for the whole shake, which lasts about one second.
		PlayerInput.instance.SetHasControl(false);
		ObjectMovementFX.PlayReleaseSound(transform, substanceType);
		PoolBoss.SpawnInPool("VFX_HandleLocked", ReticleManager.instance.transform.position, Quaternion.identity);
		MasterAudio.PlaySound3DAtTransform("ui_handle_locked", ReticleManager.instance.transform, 1.0f, null, 0, null, false, false);
		Quaternion lastRotation = transform.rotation;
		// The shake strength is set along the rotation axis, so the wobble stays around that axis.
		Tween shake = transform.DOShakeRotation(1f, rotationParameters.GetRotationAxis() * 4f, 10, 90f, true);
		yield return shake.WaitForCompletion();
		yield return null;
		// The saved rotation is restored after the tween finishes, so the shake leaves no lasting
		// offset.
		transform.rotation = lastRotation;
		PlayerInput.instance.SetHasControl(true);
	}

	/// <summary>
	/// Returns the stop with the smallest angle to the current rotation; on a tie, the earlier
	/// index wins. With a count of 1 or less, it returns the current rotation and index 0, so a
	/// released free rotator stays where it is.
	/// </summary>
	private Quaternion GetClosestOrientation(out int index) {
		float bestAngle = Mathf.Infinity;
		int closestIndex = 0;
		Quaternion closestOrientation = transform.rotation;
		if (lockableOrientationsCount > 1) {
			for (int i = 0; i < _lockableOrientations.Length; i++) {
				float comparison = Quaternion.Angle(transform.rotation, _lockableOrientations[i]);
				if (comparison < bestAngle) {
					bestAngle = comparison;
					closestIndex = i;
					closestOrientation = _lockableOrientations[i];
				}
			}
		}
		index = closestIndex;
		return closestOrientation;
	}

	/// <summary>
	/// Fills _lockableOrientations only when the count is above 1, as rotations about the axis
	/// relative to the current rotation.
	/// </summary>
	private void CalculateOrientations() {		
		if (lockableOrientationsCount > 1) {
			_lockableOrientations = new Quaternion[lockableOrientationsCount];
			// if either rotation amounts are set to inf, calculate orientations
			// based on an even distribution from 0 - 360
			if (rotationParameters.minRotationAmount == Mathf.NegativeInfinity ||
				rotationParameters.maxRotationAmount == Mathf.Infinity) {

				// The full 360° turn is split into count steps. For example, a count of 4 gives
				// 0°, 90°, 180° and 270°.
				_angleBetweenOrientations = 360f/(float)lockableOrientationsCount;
				for (int i = 0; i < lockableOrientationsCount; i++) {
					_lockableOrientations[i] = Quaternion.AngleAxis(_angleBetweenOrientations * i, rotationParameters.GetRotationAxis()) * transform.rotation;
				}
			}
			// otherwise calculate the orientations based on the min and max rotation bounds
			else {
				int i = 0;
				// include orientation at starting position
				_lockableOrientations[i] = transform.rotation;
				i++;

				// if we have a negative rotation min amount, include that as an orientation bounds
				if (rotationParameters.minRotationAmount < 0) {
					_lockableOrientations[i] = Quaternion.AngleAxis(rotationParameters.minRotationAmount, rotationParameters.GetRotationAxis()) * transform.rotation;
					i++;
				}
				// if we have a positive rotation max amount, include that as an orientation bounds
				if (rotationParameters.maxRotationAmount > 0) {
					_lockableOrientations[i] = Quaternion.AngleAxis(rotationParameters.maxRotationAmount, rotationParameters.GetRotationAxis()) * transform.rotation;
					i++;
				}
				// no additional orientations are needed, so return
				if (i == lockableOrientationsCount) {
					return;
				}

				// if only additional orientation iis 0 assume that it is supposed to define
				// the asymmetry of the range defined by rotationParameters
				if (i == 3) {
					if (Mathf.Abs(rotationParameters.minRotationAmount) > rotationParameters.maxRotationAmount) {
						_negativeOrientationsCount = Mathf.CeilToInt((float)(lockableOrientationsCount-i)/2f);
						_positiveOrientationsCount = lockableOrientationsCount-i-_negativeOrientationsCount;
					} else {
						_positiveOrientationsCount = Mathf.CeilToInt((float)(lockableOrientationsCount-i)/2f);
						_negativeOrientationsCount = lockableOrientationsCount-i-_positiveOrientationsCount;
					}
					// get incremental angle amount by dividing range by number of positions since end orientation bounds are defined in rotationParameters
					_negativeAngleDelta = rotationParameters.minRotationAmount/(float)(_negativeOrientationsCount + 1);
					_positiveAngleDelta = rotationParameters.maxRotationAmount/(float)(_positiveOrientationsCount + 1);
				}
				// otherwise, divide up the orientations between the min and max rotations specified
				// as evenly as possible
				else {
					// Only one bound is nonzero here (i == 2), so the remaining count is used for
					// that side alone, between the start and the bound. For example, a count of 5
					// with max 90 leaves 3 stops at a 22.5° step: 22.5°, 45° and 67.5°.
					_negativeOrientationsCount = lockableOrientationsCount-i;
					_positiveOrientationsCount = lockableOrientationsCount-i;
					_negativeAngleDelta = rotationParameters.minRotationAmount/(float)(_negativeOrientationsCount + 1);
					_positiveAngleDelta = rotationParameters.maxRotationAmount/(float)(_positiveOrientationsCount + 1);
				}

				// calculate all negative orientations
				if (rotationParameters.minRotationAmount < 0) {
					for (int slot = i; slot < i+_negativeOrientationsCount; slot++) {
						// Negative stops fill the slots right after the fixed ones, in order of
						// increasing distance from the start.
						_lockableOrientations[slot] = Quaternion.AngleAxis(_negativeAngleDelta*(float)(slot-i+1), rotationParameters.GetRotationAxis()) * transform.rotation;
					}
					i = i + _negativeOrientationsCount;
				}
				// calculate all positive orientations
				if (rotationParameters.maxRotationAmount > 0) {
					for (int slot = i; slot < i+_positiveOrientationsCount; slot++) {
						_lockableOrientations[slot] = Quaternion.AngleAxis(_positiveAngleDelta*(float)(slot-i+1), rotationParameters.GetRotationAxis()) * transform.rotation;
					}
					// Setting i to the count marks the array as full.
					i = lockableOrientationsCount;
				}
			}
		}
	}
	
	/// <summary>
	/// Picks the plane the reticle is projected onto, based on how the player stands relative to
	/// the rotation axis, and always passes it through the closest handle.
	/// </summary>
	private void CalculateInteractionPlane() {
		_vectorToPlayer = PlayerInput.instance.transform.position - transform.position;	
        // The reference point sits below the pivot at twice the distance from the pivot to the
        // handle.
        Vector3 belowPivotToPlayer = (PlayerInput.instance.transform.position - (transform.position + (_closestHandle.transform.position - transform.position).magnitude * 2f * Vector3.down));
        Debug.DrawLine(PlayerInput.instance.transform.position, transform.position + (_closestHandle.transform.position - transform.position).magnitude * 2f * Vector3.down, Color.magenta, Time.deltaTime);
		// Only the horizontal direction to the player is compared with the horizontal part of the
		// axis.
		_vectorToPlayer = Vector3.ProjectOnPlane(_vectorToPlayer, Vector3.up);
		_lateralAxis = Vector3.ProjectOnPlane(rotationParameters.GetRotationAxis(), Vector3.up);
		_angleBetweenPlayerAndAxis = Vector3.Angle(_lateralAxis, _vectorToPlayer);
		// get the smaller, more precise angle between the local axis and whether the player is
		// in front of or behind the switch
		_angleBetweenPlayerAndAxis = Mathf.Min(_angleBetweenPlayerAndAxis, Vector3.Angle(-_lateralAxis, _vectorToPlayer));

        if (_angleBetweenPlayerAndAxis >= 45f && _angleBetweenPlayerAndAxis < 75f)
        {
            // Between 45 and 75 degrees, the plane normal is the axis turned about world up by
            // (angle − 45); for example, 60° gives a 15° tilt, with the sign set by the player's
            // side.
            _interactionPlane = new Plane(Quaternion.AngleAxis((_angleBetweenPlayerAndAxis - 45f), Vector3.up * Mathf.Sign(Vector3.Dot(_lateralAxis, _vectorToPlayer))) * rotationParameters.GetRotationAxis() * Mathf.Sign(Vector3.Dot(_lateralAxis, _vectorToPlayer)), _closestHandle.transform.position);
        }
        else if (_angleBetweenPlayerAndAxis >=75f && _angleBetweenPlayerAndAxis <= 90f && !_canRotateWithKidOnPlatform)
        {
            // Nearly side-on views of a non-vertical rotator use a plane that faces the player
            // from the point below the pivot.
            _interactionPlane = new Plane(belowPivotToPlayer.normalized, _closestHandle.transform.position);
        }
        else
        {
            // In every other case the plane is perpendicular to the rotation axis.
            _interactionPlane = new Plane(rotationParameters.GetRotationAxis(), _closestHandle.transform.position);
        }
    }

	public override Plane GetInteractionPlane() {
		return _interactionPlane;
	}

    protected override void OnSelected(GameObject g) {
		if (g != this.gameObject) {
			return;
		}
		// Danger zones are highlighted before the other checks, so they show even when selection
		// is refused.
		SetDangerZonesSelected(true);
        if (!CanBeSelected()) {
			return;
		}

		// A non-vertical rotator cannot be grabbed while the kid is standing on it.
		if (!_canRotateWithKidOnPlatform && Kid.instance.Controller.GetCurrentGroundObject() == this.gameObject) {
			return;
		}

		if (_closestHandle == null) {
			return;
		}

		if (_closestHandle.handleType != this._interactionType) {
			return;
		}
        // Selecting costs one unit of power; if it cannot be paid, nothing starts.
        if (ImaginationPower.instance.SubtractPower(1))
        {
            this.Highlight(true);
            ReticleManager.instance.SetSelectedInteractiveObject(this);
            ReticleManager.instance.SetLayerMask(ReticleManager.LayerMaskTypes.Nothing);
            _interactionSequence = InteractionSequence();
            StartCoroutine(_interactionSequence);
            OnMovementStart(true);
            // Subscribed only once the interaction has actually started.
            Reticle.OnObjectDeselected += OnDeselected;
        }
    }

    public override void ResetObject() {
        base.ResetObject();
		// Only the tracked amount goes back to 0 here; this line does not touch the transform.
		SetRotationAmount(0f);
	}
	public Vector3 GetStartRotation() {
		return _startRotation;
	}

	/// <summary>
	/// Applies only to non-vertical rotators. A new landing cancels any pending unlock, and the
	/// flag keeps repeated events from disabling selection twice.
	/// </summary>
	private void LockFromKid(GameObject go) {
		if (_canRotateWithKidOnPlatform) {
			return;
		}
		if (go == this.gameObject) {
			if (_unlockRoutine != null) {
				StopCoroutine(_unlockRoutine);
			}
			if (_hasKidOnPlatform) {
				return;
			}
			_hasKidOnPlatform = true;
			SetCanBeSelected(false);
		}
	}

	private void UnlockFromKid(GameObject go) {
		if (_canRotateWithKidOnPlatform) {
			return;
		}
		if (go == this.gameObject) {
			// While the kid's last known ground is still this object, unlocking waits in
			// UnlockRoutine; otherwise it happens at once.
			if (Kid.instance.Controller.GetLastKnownGroundObject().GetInstanceID() == gameObject.GetInstanceID()) {
				_unlockRoutine = StartCoroutine(UnlockRoutine());
			} else {
				if (_hasKidOnPlatform) {
					_hasKidOnPlatform = false;
					SetCanBeSelected(true);
				}
			}
		}
	}

	// since kid left the object, we have to wait so that he touches the object we arent sliding onto before re-enabling
	// movement, which could ideally occur in one frame but may not always be the case.
	private IEnumerator UnlockRoutine() {
		// Polls once per frame until the kid's last known ground changes.
		while (Kid.instance.Controller.GetLastKnownGroundObject().GetInstanceID() == gameObject.GetInstanceID()) {
			yield return null;
		}
		if (_hasKidOnPlatform) {
			_hasKidOnPlatform = false;
			SetCanBeSelected(true);
		}
	}

    /// <summary>
    /// true selects the ground layer and false selects the obstacle layer; without a base object
    /// this does nothing.
    /// </summary>
    public void SetBaseGroundLayerRecursively(bool ground) {
        if (!baseObject) {
            return;
        }
        GameObject_extensions.SetLayerRecursively(baseObject.gameObject, ground ? Layers.ground : Layers.obstacles);
    }

    // Validation
    private bool IsMinRotGreaterThanZero() {
		// Each validation method returns true when its attribute's warning or error applies.
		return rotationParameters.minRotationAmount > 0;
	}
	private bool IsMaxRotLessThanZero() {
		return rotationParameters.maxRotationAmount < 0;
	}
	private bool IsLockableOrientationsEqualToOne() {
		return lockableOrientationsCount == 1;
	}
	private bool CheckOrientationCount() {
		// True for two finite, nonzero bounds with a count of 2, because the start and both bounds
		// need at least three slots.
		return (rotationParameters.minRotationAmount < 0 
		&& rotationParameters.maxRotationAmount > 0 
		&& rotationParameters.minRotationAmount != Mathf.NegativeInfinity 
		&& rotationParameters.maxRotationAmount != Mathf.Infinity 
		&& lockableOrientationsCount == 2);
	}

	private bool IsStartingOffsetOutsideRotationRange() {
		return (startingRotationOffset > rotationParameters.maxRotationAmount ||
				startingRotationOffset < rotationParameters.minRotationAmount);
	}

	Vector3[] _HandlePositions;
	/// <summary>
	/// Saves the current world positions of all handles.
	/// </summary>
	void InitHandlePositions() {
		_HandlePositions = new Vector3[_Handles.Length];
		for (int i = 0; i < _Handles.Length; i++) {
			_HandlePositions[i] = _Handles[i].transform.position;
		}
	}


	void OnDrawGizmos() {
		if (GetClosestHandle() == null) {
			return;
		}
		Handle closestHandle = GetClosestHandle();	
		Gizmos.color = new Color(1.0f, 0f, 0f, .5f);
		// Draws an 8×8 marker centered on the pivot's horizontal position at the closest handle's
		// height, crossed by two diagonals.
		Gizmos.DrawCube(new Vector3(transform.position.x, closestHandle.transform.position.y, transform.position.z), new Vector3(8f, 0f, 8f));
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(new Vector3(transform.position.x, closestHandle.transform.position.y, transform.position.z), new Vector3(8f, 0f, 8f));
		Gizmos.DrawLine(new Vector3(transform.position.x-4f, closestHandle.transform.position.y, transform.position.z-4f), new Vector3(transform.position.x+4f, closestHandle.transform.position.y, transform.position.z+4f));
		Gizmos.DrawLine(new Vector3(transform.position.x-4f, closestHandle.transform.position.y, transform.position.z+4f), new Vector3(transform.position.x+4f, closestHandle.transform.position.y, transform.position.z-4f));

		Gizmos.color = Color.green;
		PrineVia.TBDebugTools.DrawArrowGizmo(new Vector3(transform.position.x, closestHandle.transform.position.y, transform.position.z),Vector3.up*2f, 0.25f, 20f);
	}

	void OnDrawGizmosSelected() {
        if (Application.isPlaying && lockableOrientationsCount > 1)
        {
            // In play mode, the first call only saves the handle positions; later calls step
            // through the stops setting a color for each.
            if (_HandlePositions == null)
            {
                InitHandlePositions();
            }
            else
            {
                for (int i = 0; i < _lockableOrientations.Length; i++)
                {
                    Gizmos.color = Color.Lerp(Color.white, Color.red, (float)i / (float)_lockableOrientations.Length);
                }
            }
        }

        Transform t = GetComponent<Transform>();

		if (acceptsRiders && drawRiderGizmo) {
			Gizmos.color = new Color(1f, 0.5f, 0f);
			// The rider search sphere is centered on the override transform when one is set,
			// otherwise on this transform, offset by riderLocalSearchCenter converted to world
			// space.
			if (overrideSearchCenter && riderSearchCenterTransform != null) {
				Gizmos.DrawWireSphere(riderSearchCenterTransform.position + riderSearchCenterTransform.TransformDirection(riderLocalSearchCenter), riderSearchRadius);
			} else {
				Gizmos.DrawWireSphere(t.position + t.TransformDirection(riderLocalSearchCenter), riderSearchRadius);
			}
		}
    }

}
