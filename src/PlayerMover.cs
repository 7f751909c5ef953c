/*
 * Drives an object that slides along one movement axis between a start point and an end point
 * distanceLimit away. It moves when the player drags a handle toward the reticle, when the kid
 * stands on it as a pressure plate, or when an elastic return pulls it back. Most per-frame
 * movement goes through IncrementDistanceMoved and SetDistanceMoved, which keep _distanceMoved
 * between 0 and distanceLimit and snap the transform to _startPos or _endPos when a step would
 * overshoot. Awake must run first, because it captures the start and end points, builds the
 * lockable positions and applies any start offset. When an interaction ends, InteractionCancelled
 * either returns an elastic mover to its start or tweens it to the nearest lockable position, then
 * fires settle events and restores selection.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using EasyEditor;
using DarkTonic.MasterAudio;
using PrineVia;

public class PlayerMover : PlayerInteractiveObject {
	public MovementParameters movementParameters;

	[BeginHorizontal]
	public bool offsetStartPosition;
	[EndHorizontal]
	[Visibility("offsetStartPosition", true)]
	public bool useOffsetPercent;
	[Visibility("OffsetStartPosAndUseAmount")]
	public float startOffsetAmount = 0f;
	[Visibility("OffsetStartPosAndUsePercentage")]
	[Range(0f, 1f)]
	public float startOffsetPercent = 0f;

	[Visibility("lockablePositionsCount", 0)]
	public bool elastic = false;
	[Visibility("elastic", true)]
	public float elasticSpeed = 1.0f;

	[Tooltip("If true, the kid can stand on this object and make it move downward.")]
	public bool kidPressurePlate;
	[Visibility("kidPressurePlate", true)]
	public Transform kidStandLocation;
	[SerializeField]
	public InteractionEvent OnPositionSettledAny;

	[Tooltip("If this is set to true, the system will check to see if the settled position is the same as the last time this object settled. If it is, then it will skip playing the PositionSettled events. I think most of the time we'll want this to be true, but I'm leaving it defaulted to false so it doesn't accidentally mess up anything else in the game.")]
	public bool onlyPlaySettledEventIfNotLastSettledPosition;

	[Visibility("onlyPlaySettledEventIfNotLastSettledPosition", true)]
	[Tooltip("This will override which settled event was last called. Generally leave this at 0. For example, if you make a mover that offsets to its ending position at the start of the scene, you'd want to set this value to whatever settle position that is to ensure events at that position can't get called twice.")]
	public int startingLastSettledEventCalled;
	public PositionSettledDef[] positionSettledEvents;

	/// <summary>
	/// Position index of the last settle event that played; seeded from
	/// startingLastSettledEventCalled in Awake and compared only when
	/// onlyPlaySettledEventIfNotLastSettledPosition is on.
	/// </summary>
	int _lastSettledEventCalled;

	[Tooltip("If set, this object will not move with the rest of the mover.")]
	public Transform baseObject;

	MovementAmountGoal _MovementGoal;

	/// <summary>
	/// Holds the running return coroutine so InteractionStart can stop it before a new drag begins.
	/// </summary>
	private IEnumerator _moveBackToStart;
	/// <summary>
	/// Used as a speed-based tween speed, so settling covers 2 units per second before easing
	/// rather than taking a fixed duration.
	/// </summary>
	private float _settlingSpeed = 2f;
	private bool _useLateralMovementPlane = true;
	
	private Vector3 _startPos;
	private Vector3 _endPos;
	private Vector3 _startOffsetPos;

	/// <summary>
	/// Distance travelled from _startPos along the axis; SetDistanceMoved keeps it within 0 to
	/// distanceLimit, while tween paths reassign it as a straight-line distance.
	/// </summary>
	private float _distanceMoved = 0f;
	/// <summary>
	/// Candidate local position that SetDistanceMoved applies when the new distance is in range, so
	/// callers must set it before calling IncrementDistanceMoved.
	/// </summary>
	private Vector3 _newPos;

	[Space(10f)]
	public int lockablePositionsCount = -1;

	private Vector3[] _lockablePositions;
	private float _actualAmtMovedThisFrame;
	private Vector3 _lateralDirectionToHandle;
	private bool _handleAbovePlayer;
	private Plane _interactionPlane;
	private Vector3 _vectorToPlayer;
	private Vector3 _lateralVectorToPlayer;
	private float _angleToPlayer;
	private Vector3 _lastPos;
	private Vector3 _movement;
	private Vector3 _globalStartPos;
	private Vector3 _globalEndPos;
	private Vector3 _vectorToReticle;
	private float _sqrDistToReticle;
	private float _movementDist;
	private bool _bouncedOnClimb;

	protected override void Awake () {
		base.Awake();
		if (baseObject != null) {
			// Reparenting to the mover's own parent keeps baseObject in place while the mover's
			// transform moves.
			baseObject.transform.SetParent(transform.parent);
		}

		_interactionType = Type.Mover;

		_reticleAxisLockSpace = movementParameters.movementSpace;
		_reticleAxisLock = movementParameters.movementAxis;

		// Initialised before any GetMovementAxis call below, since start, end and lock positions
		// all depend on it.
		movementParameters.InitParameters(transform);
		_useLateralMovementPlane = movementParameters.interactionPlane == InteractionPlane.Lateral;

		_globalStartPos = transform.position;
		_startPos = transform.localPosition;
		// For example, an axis of (1,0,0), distanceLimit 3 and a start of (2,0,0) give an end of
		// (5,0,0).
		_endPos = transform.localPosition + movementParameters.GetMovementAxis() * movementParameters.distanceLimit;

		if (HasGoal()) {
			_MovementGoal = _Goal as MovementAmountGoal;
			_MovementGoal.SetMovementParameters(movementParameters);
		}

		// Runs after _startPos is set because play-mode lock positions are built from it, and
		// before ConfigureOffsets because the offset may snap to these positions.
		if (lockablePositionsCount >= 0) {
			_lockablePositions = CalcLockablePositions();
		}
			
		if (offsetStartPosition) {
			ConfigureOffsets();
		}

		_lastSettledEventCalled = startingLastSettledEventCalled;
	}
		
	public void RecalculateStartAndEndPos() {
		// Backs off the distance already travelled to rebuild the start. For example, a local
		// position of (4,0,0) with _distanceMoved 1 on the x axis gives a start of (3,0,0) and an
		// end at 3 + distanceLimit.
		_startPos = transform.localPosition - _distanceMoved * movementParameters.GetMovementAxis();
		_endPos = _startPos + movementParameters.GetMovementAxis() * movementParameters.distanceLimit;
	}

	protected override void OnEnable() {
		base.OnEnable();
		Kid.instance.Controller.OnStandingOnObject += OnKidStandOnObject;
		Kid.instance.Controller.OnLeaveObject += OnKidLeaveObject;

		// OnDisable checks the same flag, so the same handlers are added and removed.
		if (bounceOnEnter) {
			Kid.instance.Controller.OnGrabClimbLedge += OnKidGrabClimbLedge;
		}
	}

	protected override void OnDisable() {
		base.OnDisable();
		Kid.instance.Controller.OnStandingOnObject -= OnKidStandOnObject;
		Kid.instance.Controller.OnLeaveObject -= OnKidLeaveObject;

		if (bounceOnEnter) {
			Kid.instance.Controller.OnGrabClimbLedge -= OnKidGrabClimbLedge;
		}
	}

	protected override void Start() {
		base.Start();
		// Evaluates the goal once so an offset starting position already counts toward it.
		if (offsetStartPosition && HasGoal()) {
			_Goal.IsSatisfied();
		}
	}

	protected override void InteractionStart() {
		base.InteractionStart();

		if (MoverHoverGuide.instance != null) {
			MoverHoverGuide.instance.MatchMoverBounds(this);
		}

		_lateralDirectionToHandle = Vector3.ProjectOnPlane((_closestHandle.transform.position - TBCameraRig.instance.transform.position), Vector3.up);
		_handleAbovePlayer = _closestHandle.transform.position.y > PlayerInput.instance.transform.position.y;

		// Stops any cancel routine, elastic return or tween still moving the transform, so they
		// don't fight the new drag.
		if (elastic) {
			if (_interactionCancelled != null) {
				StopCoroutine(_interactionCancelled);
			}

			if (_moveBackToStart != null) {
				StopCoroutine(_moveBackToStart);
			}

			transform.DOKill();
		}
	}

	protected override IEnumerator InteractionLoop() {
		_lastPos = transform.localPosition;
		_movement = Vector3.zero;
		_sqrDistToReticle = 0f;
		_movementDist = 0f;
		_newPos = transform.localPosition;

		// Parses as (HasGoal() && completable) ? !IsSatisfied() : true, so the loop ends on its
		// own only for a completable mover with a goal; otherwise it runs until the coroutine is
		// stopped.
		while (HasGoal() && completable ? !_Goal.IsSatisfied() : true) {
			// While the kid is blocking the mover, don't do anything except stop the mover
			while (KidBlockingMovement()) {
				yield return null;
			}

			var deltaTime = useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;

			// A mover that can't complete still has its goal evaluated every frame so the goal's
			// state keeps tracking the position.
			if (!completable && HasGoal()) {
				_Goal.IsSatisfied();
			}

				yield return new WaitForEndOfFrame();

				// Converts the local movement axis to world space and keeps only the part of the
				// handle-to-reticle offset that lies along it.
				_vectorToReticle = Vector3.Project(ReticleManager.instance.GetInteractionPlaneEntryPoint() - _closestHandle.transform.position, transform.parent.TransformDirection(movementParameters.GetMovementAxis()));

				_sqrDistToReticle = _vectorToReticle.sqrMagnitude;
				// Max out the control if needed
				if (_sqrDistToReticle > _sqrInteractionDragMaxDist) {
					_vectorToReticle = _vectorToReticle.normalized * _interactionDragMaxDist;
				}
	            
				// Moves a fraction lerpSpeed * deltaTime of the way toward the target each frame.
				// With lerpSpeed 10 and a 0.016 s frame, that is 16% of the remaining offset.
				_newPos = Vector3.Lerp(transform.localPosition, transform.localPosition + transform.parent.InverseTransformDirection(_vectorToReticle), lerpSpeed * deltaTime);

				_movement = _newPos - _lastPos;
				_movementDist = _movement.magnitude;

			// The sign of the dot product makes motion against the axis reduce the distance. The
			// return value is the real displacement after clamping, so at 2.9 of a limit of 3 a
			// request of +0.5 snaps to the end and reports 0.1, which drops speed to zero at the
			// ends.
			_actualAmtMovedThisFrame = IncrementDistanceMoved(_movementDist * Mathf.Sign(Vector3.Dot(movementParameters.GetMovementAxis(), _movement)));
			SetCurrentSpeed((_actualAmtMovedThisFrame) / (deltaTime));

			// Reads back the clamped transform position rather than _newPos, so the next frame's
			// movement is measured from where the mover actually is.
			_lastPos = transform.localPosition;

			UpdateMoverFX();
		}

	}

	IEnumerator KidMoveLoop() {
		var lastPos = transform.localPosition;
		var movement = Vector3.zero;
		_newPos = transform.localPosition;

		while (HasGoal() && completable ? !_Goal.IsSatisfied() : true) {

			yield return new WaitForEndOfFrame();

			// Moves at a constant lerpSpeed units per second along the axis, so lerpSpeed 2 with a
			// 0.02 s frame adds 0.04. Clamping in SetDistanceMoved stops the plate at _endPos.
			_newPos = lastPos + movementParameters.GetMovementAxis() * lerpSpeed * Time.deltaTime;
			movement = _newPos - lastPos;
			IncrementDistanceMoved(movement.magnitude * Mathf.Sign(Vector3.Dot(movementParameters.GetMovementAxis(), movement)));

			lastPos = transform.localPosition;

		}


		// Reached only when the goal is completable and reported satisfied; InteractionLoop
		// rechecks the same condition, so it returns at once if the goal still holds.
		_interactionLoop = InteractionLoop();
		yield return StartCoroutine(_interactionLoop);

		if (completable) {
			SetComplete();
			if (AllBuddiesComplete()) {
				CallCompletionEventForSelfAndBuddies();
			}
		}
	}

	protected override IEnumerator InteractionCancelled() {
		// An elastic mover with no interior stops returns to start. A lock count of 0 settles to
		// whichever end is nearer. A negative count without elasticity stays where it was
		// released.
		if (lockablePositionsCount <= 0) { // no lockable positions
			if (elastic) {
				if (completable) { // & we're done and elastic & no positions...
					// A completable elastic mover stays put and completes only when it has
					// completion buddies and all of them are complete; without buddies it always
					// returns to start.
					if (HasCompletionBuddies()) {
						if (AllBuddiesComplete()) {
							SetComplete();
							CallCompletionEventForSelfAndBuddies();
						} else {
							SetComplete(false);
							SetCanBeSelected();
							_moveBackToStart = MoveBackToStart();
							yield return StartCoroutine(_moveBackToStart);
						}
					} else {
						SetComplete(false);
						SetCanBeSelected();
						_moveBackToStart = MoveBackToStart();
						yield return StartCoroutine(_moveBackToStart);
					}
					
				} else { // not completable && elastic && no locks; move back to start position
					SetComplete(false);
					SetCanBeSelected();
					_moveBackToStart = MoveBackToStart();
					yield return StartCoroutine(_moveBackToStart);
				}
				
			} else if (lockablePositionsCount == 0) { // if it lerps to nearest lockable location when interaction ends
				var lockablePosIndex = 0;
				var lockDestination = GetNearestLockablePosition(out lockablePosIndex);
				// Speed-based, so the tween's duration is the distance divided by _settlingSpeed,
				// shaped by the OutQuint easing.
				var moveTween = transform.DOLocalMove(lockDestination, _settlingSpeed, false).SetEase(Ease.OutQuint).SetSpeedBased();

				// maintain a check of DistanceMoved
				while (moveTween.IsPlaying()) {
					yield return new WaitForEndOfFrame();

					if (HasGoal()) {
						_Goal.IsSatisfied();
					}

					// The tween moves the transform directly rather than through SetDistanceMoved,
					// so the distance is recomputed from the start each frame to keep the goal
					// checks current.
					_distanceMoved = Vector3.Distance(_startPos, transform.localPosition);
				}
					
				if (HasGoal() && _Goal.IsSatisfied() && completable) {
					SetComplete();
					if (AllBuddiesComplete()) {
						CallCompletionEventForSelfAndBuddies();
					}
				}

				if (positionSettledEvents.Length > 0) {
					for (var i = 0; i < positionSettledEvents.Length; i++) {
						if (positionSettledEvents[i].positionIndex == lockablePosIndex) {
							// Equivalent to "setting off, or index differs from the last one".
							// With last = 2, settling at 2 plays nothing and settling at 3 plays
							// and records 3. The break plays at most one definition per settle.
							if ((onlyPlaySettledEventIfNotLastSettledPosition && positionSettledEvents[i].positionIndex != _lastSettledEventCalled) || !onlyPlaySettledEventIfNotLastSettledPosition) {
								_lastSettledEventCalled = positionSettledEvents[i].positionIndex;
								positionSettledEvents[i].PlayEvent();
								break;
							} 
						}
					}
				}


			} else {
				// A free, non-elastic mover simply stays where it was released.
				yield return null;
			}
		} else { // there are lockable positions
			// With interior stops, elastic is ignored and the mover always settles to the nearest
			// stop.
			var lockablePosIndex = 0;
			var lockDestination = GetNearestLockablePosition(out lockablePosIndex);
			var moveTween = transform.DOLocalMove(lockDestination, _settlingSpeed, false).SetEase(Ease.OutQuint).SetSpeedBased();

			// maintain a check of DistanceMoved
			while (moveTween.IsPlaying()) {
				yield return new WaitForEndOfFrame();
				if (HasGoal()) {
					_Goal.IsSatisfied();
				}
				_distanceMoved = Vector3.Distance(_startPos, transform.localPosition);
			}

			if (HasGoal() && _Goal.IsSatisfied() && completable) {
				SetComplete();
				if (AllBuddiesComplete()) {
					CallCompletionEventForSelfAndBuddies();
				}
			}

			if (positionSettledEvents.Length > 0) {
				for (var i = 0; i < positionSettledEvents.Length; i++) {
					if (positionSettledEvents[i].positionIndex == lockablePosIndex) {
						if ((onlyPlaySettledEventIfNotLastSettledPosition && positionSettledEvents[i].positionIndex != _lastSettledEventCalled) || !onlyPlaySettledEventIfNotLastSettledPosition) {
							_lastSettledEventCalled = positionSettledEvents[i].positionIndex;
							positionSettledEvents[i].PlayEvent();
							break;
						} 
					}
				}
			}
		}

		// Runs after every branch above, including elastic returns, so listeners hear of each
		// release.
		if (OnPositionSettledAny != null) {
			OnPositionSettledAny();
		}

		if (acceptsRiders && autoReleaseRiders) {
			ReleaseRiders();
		}

		// Ends platform movement for the kid and clears any parenting before control is restored.
		Kid.instance.Controller.PlatformMovementStopped();
		ClearKidParent();

		if (_movementSoundLoop != null) {
			StopCoroutine(_movementRoutine);
		    _movementSoundLoop.ActingVariation.Stop();
		}
		StopMoverFX();

		if (MoverHoverGuide.instance != null) {
			MoverHoverGuide.instance.Stop();
		}
		// Every branch ends selectable here, even those that already called this before returning
		// to start.
		SetCanBeSelected();
	}

	protected override IEnumerator CantBeSelectedRoutine() {
		// Player control is off for the whole locked-handle feedback and is restored only after
		// the position reset below.
		PlayerInput.instance.SetHasControl(false);

		ObjectMovementFX.PlayReleaseSound(transform, substanceType);
		PoolBoss.SpawnInPool("VFX_HandleLocked", ReticleManager.instance.transform.position, Quaternion.identity);
		MasterAudio.PlaySound3DAtTransform("ui_handle_locked", ReticleManager.instance.transform, 1f);
		var lastPos = transform.localPosition;
		// Shakes for 1 second along the movement axis at 0.25 strength, with vibrato 10,
		// randomness 90, no snapping and a fade-out.
		var shake = transform.DOShakePosition(1f, movementParameters.GetMovementAxis() * 0.25f, 10, 90f, false, true);
		yield return shake.WaitForCompletion();

		// This is here simply to ensure the mover does not move at any point during the fail tween
		yield return null;
		// Restores the pre-shake position so the shake leaves no net displacement.
		transform.localPosition = lastPos;

		PlayerInput.instance.SetHasControl(true);
	}

	public void ReturnToStartPos() {
		// Only elastic movers return; a non-elastic call does nothing.
		if (elastic) {
			_moveBackToStart = MoveBackToStart();
			StartCoroutine(_moveBackToStart);
		}
	}

	IEnumerator MoveBackToStart() {
		SetComplete(false);

		var movement = Vector3.zero;
		var lastPos = transform.localPosition;

		// With an offset start, the elastic rest point is _startOffsetPos rather than _startPos.
		// The tween is linear at elasticSpeed units per second.
		var moveTween = transform.DOLocalMove(offsetStartPosition ? _startOffsetPos : _startPos, elasticSpeed, false).SetEase(Ease.Linear).SetSpeedBased();

		while (moveTween.IsPlaying()) {
			yield return new WaitForEndOfFrame();

			if (HasGoal()) {
				_Goal.IsSatisfied();
			}

			// Setting _newPos to the tweened position makes SetDistanceMoved write the same
			// position back, clamping only if the tween overshoots, so _distanceMoved tracks the
			// tween.
			_newPos = transform.localPosition;
			movement = _newPos - lastPos;
			IncrementDistanceMoved(movement.magnitude * Mathf.Sign(Vector3.Dot(movementParameters.GetMovementAxis(), movement)));
			lastPos = transform.localPosition;
			UpdateMoverFX();
		}

		// Picks up any movement the tween made after the last sampled frame, so the final distance
		// matches the final position.
		_newPos = transform.localPosition;
		movement = _newPos - lastPos;
		IncrementDistanceMoved(movement.magnitude * Mathf.Sign(Vector3.Dot(movementParameters.GetMovementAxis(), movement)));

		if (_hasMoverFX) {
			for (var i = 0; i < _moverFXObjects.Length; i++) {
				_moverFXObjects[i].EndMovement();
			}
		}

		if (HasGoal()) {
			_Goal.IsSatisfied();
		}
	}

	/// <summary>
	/// Needs _startPos, _endPos and the lock array already built. A percent of 0.5 from (0,0,0) to
	/// (4,0,0) gives (2,0,0). With one interior stop (0, 2 and 4), a percent of 0.3 gives 1.2,
	/// which snaps to 2.
	/// </summary>
	void ConfigureOffsets() {
		_startOffsetPos = _startPos;

		if (useOffsetPercent) {
			// A zero offset returns early and leaves the mover where it is, with _startOffsetPos
			// at the start.
			if (startOffsetPercent == 0f)
				return;
			
			_startOffsetPos = Vector3.Lerp(_startPos, _endPos, startOffsetPercent);

		} else {
			if (startOffsetAmount == 0f) 
				return;
			
			// Measured from the current local position, which in Awake still equals _startPos.
			_startOffsetPos = transform.localPosition + movementParameters.GetMovementAxis() * startOffsetAmount;
		}

		// Snapping needs at least one interior stop; a count of 0 leaves the offset exactly where
		// it was computed.
		if (lockablePositionsCount > 0) {
			_startOffsetPos = GetNearestLockablePosition(_startOffsetPos);
		}

		transform.localPosition = _startOffsetPos;
		_distanceMoved = Vector3.Distance(_startPos, _startOffsetPos);
	}

	/// <summary>
	/// Returns how far the transform actually moved after clamping, not the requested amount.
	/// </summary>
	float IncrementDistanceMoved(float amount) {
		var prevPos = transform.localPosition;
		SetDistanceMoved(_distanceMoved + amount);
		return (transform.localPosition - prevPos).magnitude;
	}

	void SetDistanceMoved(float val) {
		// A value exactly equal to distanceLimit falls through to the last branch and uses
		// _newPos.
		if (val > movementParameters.distanceLimit) {
			transform.localPosition = _endPos;
			_distanceMoved = movementParameters.distanceLimit;
		}
		else if (val < 0f) {
			transform.localPosition = _startPos;
			_distanceMoved = 0f;
		}
		else {
			transform.localPosition = _newPos;
			_distanceMoved = val;
		}
	}
		
	public override Plane GetInteractionPlane() {

		_vectorToPlayer = PlayerInput.instance.transform.position - _closestHandle.transform.position;
		_lateralVectorToPlayer = Vector3.ProjectOnPlane(_vectorToPlayer, Vector3.up);
		// The angle between the vector to the player and its horizontal projection is the player's
		// elevation relative to the handle.
		_angleToPlayer = Vector3.Angle(_vectorToPlayer, _lateralVectorToPlayer);

		if (_useLateralMovementPlane) {

			// When the player is more than 5 degrees above or below the handle, a horizontal plane
			// through the handle is used.
			if (_angleToPlayer > 5f) {
				// top of the handle
				var origin = _closestHandle.transform.position;
				TBDebugTools.DrawPlaneDebug(origin, Vector3.up * 10f);
				_interactionPlane.SetNormalAndPosition(Vector3.up, origin);
				return _interactionPlane;
			}
			// Otherwise a plane faces the camera rig's centre, with the movement axis removed from
			// its normal so the axis lies within the plane.
			_interactionPlane.SetNormalAndPosition(Vector3.ProjectOnPlane((TBCameraRig.instance.GetTBCenter().position - _closestHandle.transform.position), movementParameters.GetMovementAxis()).normalized, _closestHandle.transform.position);
			return _interactionPlane;
		}

		// Non-lateral
		_interactionPlane.SetNormalAndPosition(Vector3.ProjectOnPlane(PlayerInput.instance.transform.position - _closestHandle.transform.position, Vector3.up).normalized, _closestHandle.transform.position);
		return _interactionPlane;
	}

	/// <summary>
	/// Builds count + 2 evenly spaced stops that include both ends. A count of 2 with distanceLimit
	/// 3 gives 4 stops at 0, 1, 2 and 3. Play mode uses local positions from _startPos; edit mode
	/// uses world space for gizmos.
	/// </summary>
	Vector3[] CalcLockablePositions() {
		Vector3[] locks = new Vector3[lockablePositionsCount + 2];
		var inc = movementParameters.distanceLimit / (locks.Length - 1);
		for (int i = 0; i < locks.Length; i++) {
			if (Application.isPlaying) {
				locks[i] = _startPos + movementParameters.GetMovementAxis() * inc * i;
			} else {
				locks[i] = gameObject.GetComponent<Transform>().position + gameObject.GetComponent<Transform>().GetAxisDirection(movementParameters.movementAxis, movementParameters.movementSpace) * inc * i;
			}
		}
		return locks;
	}

	Vector3 GetNearestLockablePosition() {
		// _lockablePositions exists only when lockablePositionsCount >= 0, the only case in which
		// callers reach these overloads.
		return GetNearestLockablePosition(transform.localPosition, _lockablePositions);
	}

	Vector3 GetNearestLockablePosition(out int index) {
		return GetNearestLockablePosition(transform.localPosition, _lockablePositions, out index);
	}

	Vector3 GetNearestLockablePosition(Vector3 pos) {
		return GetNearestLockablePosition(pos, _lockablePositions);
	}

	Vector3 GetNearestLockablePosition(Vector3 pos, Vector3[] locks) {
		int index = 0;
		var currentDist = float.PositiveInfinity;
		var dist = 0f;
		for (int i = 0; i < locks.Length; i++) {
			dist = (pos - locks[i]).sqrMagnitude;
			// The strict comparison keeps the lower index on ties, so a point exactly between
			// stops 1 and 2 settles to 1.
			if (dist < currentDist) {
				currentDist = dist;
				index = i;
			}
		}
		return locks[index];
	}

	Vector3 GetNearestLockablePosition(Vector3 pos, Vector3[] locks, out int index) {
		index = 0;
		var currentDist = float.PositiveInfinity;
		var dist = 0f;
		for (int i = 0; i < locks.Length; i++) {
			dist = (pos - locks[i]).sqrMagnitude;
			if (dist < currentDist) {
				currentDist = dist;
				index = i;
			}
		}
		return locks[index];
	}

	public void SetElastic(bool val) {
		elastic = val;
	}

	public override void ResetObject() {
		// _newPos must be the start first, because SetDistanceMoved(0) takes the in-range branch
		// and writes _newPos to the transform.
		_newPos = _startPos;
		SetDistanceMoved(0f);
		base.ResetObject();

		// After the base reset, the offset start is reapplied and the goal re-evaluated, as Awake
		// and Start do.
		if (offsetStartPosition) {
			transform.localPosition = _startOffsetPos;
			_distanceMoved = Vector3.Distance(_startPos, _startOffsetPos);

			if (HasGoal()) {
				_Goal.IsSatisfied();
			}
		}
	}

	public Vector3 GetStartPosition() {
		return _startPos;
	}

	public Vector3 GetEndPosition() {
		return _endPos;
	}

	public void SetDistanceLimit(float val) {
		movementParameters.distanceLimit = val;
	}

	void OnKidStandOnObject(GameObject g) {
		// The controller event fires for any object, so only this mover's own events are handled.
		if (g != base.gameObject)
			return;
		
		if (!kidPressurePlate) {

			// A bounce already triggered by a ledge grab is not repeated on landing; the flag is
			// cleared afterwards either way.
			if (bounceOnEnter && !_bouncedOnClimb) {
				Kid.instance.Controller.ParentToGround();
				BouncePlatformPosition(Kid.instance.Controller);
				if (OnObjectBounce != null) {
					OnObjectBounce();
				}
			}
			_bouncedOnClimb = false;

			return;
		}

		// A pressure plate is not selectable while it is being ridden down.
		SetCanBeSelected(false);
		StartCoroutine(KidMoveLoop());

		_bouncedOnClimb = false;
	}

	void OnKidGrabClimbLedge(GameObject obj) {
		// This event happens before the OnKidStandOnObject event, so we need a bool
		if (obj != base.gameObject)
			return;

		if (bounceOnEnter) {
			// Set so the following OnKidStandOnObject skips its own bounce.
			_bouncedOnClimb = true;
			Kid.instance.Controller.ParentToGround();
			BouncePlatformPosition(Kid.instance.Controller);
			if (OnObjectBounce != null) {
				OnObjectBounce();
			}
		}
	}

	void OnKidLeaveObject(GameObject g) {
		if (g != base.gameObject)
			return;

		// The kid is unparented only if still parented to this mover, whether or not it is a
		// pressure plate.
		if (Kid.instance.transform.parent == g.transform) {
			Kid.instance.Controller.ParentToNull();
		}

		if (!kidPressurePlate)
			return;
		
		// Stops KidMoveLoop and any interaction loop it started, along with every other coroutine
		// on this component.
		StopAllCoroutines();

		// Once all buddies are complete, the plate neither returns nor becomes selectable again.
		if (elastic && !AllBuddiesComplete()) {
			_moveBackToStart = MoveBackToStart();
			StartCoroutine(_moveBackToStart);
		}

		if (!AllBuddiesComplete())
			SetCanBeSelected();
	}

	void OnDrawGizmosSelected() {
		// Play mode draws the stored positions; edit mode recomputes them from the current
		// transform.
		if (Application.isPlaying) {
			Gizmos.color = Color.green;
			Gizmos.DrawLine(_startPos, _endPos);

			Gizmos.color = Color.yellow;
			Gizmos.DrawSphere(_startPos, 0.1f);
			Gizmos.DrawSphere(_endPos, 0.1f);

			if (lockablePositionsCount < 0) {
				Gizmos.color = Color.yellow;
				Gizmos.DrawSphere(transform.position, 0.2f);
				Gizmos.DrawSphere(_endPos, 0.2f);
			} else {
				for (int i = 0; i < _lockablePositions.Length; i++) {
					if (i == 0 || i == _lockablePositions.Length - 1) {
						Gizmos.color = Color.yellow;
						Gizmos.DrawSphere(_lockablePositions[i], 0.2f);
					} else {
						Gizmos.color = Color.green;
						Gizmos.DrawSphere(_lockablePositions[i], 0.1f);
					}
				}
			}

			if (acceptsRiders && drawRiderGizmo) {
				Gizmos.color = new Color(1f, 0.5f, 0f);
				if (overrideSearchCenter && riderSearchCenterTransform != null) {
					Gizmos.DrawWireSphere(riderSearchCenterTransform.position + riderSearchCenterTransform.TransformDirection(riderLocalSearchCenter), riderSearchRadius);
				} else {
					Gizmos.DrawWireSphere(transform.position + transform.TransformDirection(riderLocalSearchCenter), riderSearchRadius);
				}
			}
		} else {

			var locks = CalcLockablePositions();

			Gizmos.color = Color.green;
			var baseTransform = gameObject.GetComponent<Transform>();
			var end = baseTransform.position + baseTransform.GetAxisDirection(movementParameters.movementAxis, movementParameters.movementSpace) * movementParameters.distanceLimit;
			Gizmos.DrawLine(baseTransform.position, end);
				
			if (lockablePositionsCount < 0) {
				Gizmos.color = Color.yellow;
				Gizmos.DrawSphere(baseTransform.position, 0.2f);
				Gizmos.DrawSphere(end, 0.2f);
			} else {
				for (int i = 0; i < locks.Length; i++) {
					if (i == 0 || i == locks.Length - 1) {
						Gizmos.color = Color.yellow;
						Gizmos.DrawSphere(locks[i], 0.2f);
					} else {
						Gizmos.color = Color.green;
						Gizmos.DrawSphere(locks[i], 0.1f);
					}
				}
			}
				
			if (offsetStartPosition) {
				Gizmos.color = Color.magenta;
				var pos = Vector3.zero;
				if (useOffsetPercent) {
					if (startOffsetPercent > 0f) {
						pos = Vector3.Lerp(baseTransform.position, end, startOffsetPercent);
						if (lockablePositionsCount > 0) {
							pos = GetNearestLockablePosition(pos, locks);
						}
						Gizmos.DrawCube(pos, Vector3.one * 0.4f);
					}
						
				} else {
					if (startOffsetAmount > 0f) {
						pos = baseTransform.position + baseTransform.GetAxisDirection(movementParameters.movementAxis, movementParameters.movementSpace) * startOffsetAmount;
						if (lockablePositionsCount > 0) {
							pos = GetNearestLockablePosition(pos, locks);
						}
						Gizmos.DrawCube(pos, Vector3.one * 0.4f);
					}
				}
			}


			if (acceptsRiders && drawRiderGizmo) {
				Gizmos.color = new Color(1f, 0.5f, 0f);
				if (overrideSearchCenter && riderSearchCenterTransform != null) {
					Gizmos.DrawWireSphere(riderSearchCenterTransform.position + riderSearchCenterTransform.TransformDirection(riderLocalSearchCenter), riderSearchRadius);
				} else {
					Gizmos.DrawWireSphere(baseTransform.position + baseTransform.TransformDirection(riderLocalSearchCenter), riderSearchRadius);
				}
			}
		}
	}

	/// <summary>
	/// Referenced by name in the Visibility attributes on startOffsetAmount and startOffsetPercent,
	/// so renaming it breaks their inspector visibility.
	/// </summary>
	private bool OffsetStartPosAndUseAmount() {
		return offsetStartPosition && !useOffsetPercent;
	}

	private bool OffsetStartPosAndUsePercentage() {
		return offsetStartPosition && useOffsetPercent;
	}

	[System.Serializable]
	public class PositionSettledDef {
		public int positionIndex;
		public bool playOnce;
		[SerializeField]
		public InteractionEvent OnPositionSettled;

		bool _eventPlayed;

		public void PlayEvent() {
			if (playOnce && _eventPlayed)
				return;

			if (OnPositionSettled != null) {
				// _eventPlayed is set only when a handler exists, so with no listener playOnce is
				// not used up.
				_eventPlayed = true;
				OnPositionSettled();
			}
		}
	}
}
