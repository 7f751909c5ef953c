/*
 * Drives a character toward a destination transform, using a row of vertical probes ("feelers")
 * ahead of it to decide each frame whether to walk, stop, steer around a corner, jump up, drop
 * down or climb. Update checks whether movement is allowed and whether the destination radius is
 * reached. MoveCharacter then steers and sets a 0–1 speed, the subclass's MoveCharacterController
 * applies it, and GroundCheck tracks the object underfoot. Feeler results go through JumpTo into
 * _jumpToPos and _jumping; StartJump then either turns the character to a climbable wall in a
 * coroutine or starts the climb animation. Init must run before Update, because it caches the
 * transform, builds the climbable mask and creates the feelers.
 */
using UnityEngine;

public abstract class BaseCharacterController : WeightedObject {
	public LayerMask groundMask;
	public LayerMask noWalkMask;
	public bool drawGizmos;
	public bool debugParenting;
	public Transform jumpToMarker;
	public CharacterMovementEvent OnReachedDestination;
	public CharacterMovementEvent OnBlocked;
	public CharacterGroundedEvent OnStandingOnObject;
	public CharacterGroundedEvent OnLeaveObject;
	public CharacterGroundedEvent OnClimbObject;
	public float turningSpeed = 5f;
	/// <summary>
	/// Defaults to the single Layers.noClimb bit; a rise on these layers that would otherwise be a
	/// jump target is classed as a wall instead.
	/// </summary>
	public LayerMask noClimbMask = (1 << Layers.noClimb);
	/// <summary>
	/// x is the horizontal reach and sets how many forward feelers exist; y is the vertical reach,
	/// so each feeler probes from jumpMax.y + 0.1 above its point to the same depth below.
	/// </summary>
	public Vector2 jumpMax = new Vector2(1f, 2.5f);
	/// <summary>
	/// Smallest rise that counts as a jump; GroundCheck also starts its sphere cast this high and
	/// casts twice this far.
	/// </summary>
	public float jumpMin = 0.25f;
	public float dropMin = 0.5f;
	/// <summary>
	/// Height of the second overlap check in UpdateFeeler: clear here but blocked at the top of the
	/// probe means crouch, blocked at both heights means wall.
	/// </summary>
	public float crouchHeight = 1.5f;
	/// <summary>
	/// Gap between the controller's front face and the first feeler; a non-orienting jump shorter
	/// than this is cancelled.
	/// </summary>
	public float feeler0dist = 0.1f;
	/// <summary>
	/// Spacing between forward feelers; twice this is how far the character may move ungrounded
	/// before GroundCheck tests for a ledge snap.
	/// </summary>
	public float feelerIncrement = 0.2f;
	public LayerMask feelerMask = -1;
	/// <summary>
	/// Ordered by forward distance: index 0 is nearest and decides the action, the later ones are
	/// consulted for landing spots.
	/// </summary>
	protected System.Collections.Generic.List<FeelerClass> _feeler = new System.Collections.Generic.List<FeelerClass>();
	/// <summary>
	/// Hides Component.transform with a cached reference that stays null until Init runs.
	/// </summary>
	protected Transform transform;
	protected FeelerClass _feelerFrontLeft;
	protected FeelerClass _feelerFrontRight;
	protected FeelerClass _feelerDown;
	protected bool _jumping;
	protected Vector3 _jumpToPos;
	/// <summary>
	/// Acceleration is scaled by the distance to the destination in SetSpeed; deceleration is a
	/// fixed rate per second.
	/// </summary>
	protected float _acceleration = 1f;
	protected float _deceleration = 10f;
	/// <summary>
	/// Fraction of full speed; the gradual path in SetSpeed clamps it to 0..1, the quick path
	/// stores the requested value as is.
	/// </summary>
	protected float _currentSpeed;
	private bool _canMove = true;
	protected Transform _destinationTransform;
	protected bool _orientToDestination;
	public float _destinationRadius = 0.1f;
	/// <summary>
	/// Starts true so no arrival is reported until SetDestinationTransform arms it.
	/// </summary>
	protected bool _destinationReached = true;
	protected float _gravity = 7f;
	/// <summary>
	/// Destinations where the character halts inside the radius without firing OnReachedDestination
	/// or clearing the destination.
	/// </summary>
	private System.Collections.Generic.List<Transform> _continuousDestinations = new System.Collections.Generic.List<Transform>();
	protected bool _blocked;
	protected LayerMask _climbableMask;
	protected bool _preparingToClimb;
	protected bool _climbing;
	protected Vector3 _climbFacing;
	protected GameObject _currentClimbingObject;
	protected GameObject _currentGroundObject;
	protected GameObject _lastKnownGroundObject;
	/// <summary>
	/// Refreshed every frame the ground sphere cast hits; GroundCheck teleports back here at a
	/// ledge.
	/// </summary>
	protected Vector3 _lastGroundedPos;
	protected bool _onEvenGround;
	private CharacterController __CharacterController;
	/// <summary>
	/// Fetched lazily and cached; Unity's bool conversion makes a destroyed component trigger a
	/// fresh GetComponent.
	/// </summary>
	protected CharacterController _CharacterController => __CharacterController ? __CharacterController : (__CharacterController = GetComponent<CharacterController>());
	public virtual void Init() {
		transform = GetComponent<Transform>();
		// Ground layers minus the noClimb bit, so StartJump's wall raycast cannot select a noClimb
		// surface as a climb target.
		_climbableMask = groundMask & ~(1 << Layers.noClimb);
		SetupFeelers();
	}

	protected virtual void SetupFeelers() {
		// Distance from the pivot to just past the controller's front. Example: extents.z 0.5,
		// center.z 0, feeler0dist 0.1 gives 0.6.
		float forwardOffset = _CharacterController.bounds.extents.z + _CharacterController.center.z + feeler0dist;
		// With jumpMax.x 1 and increment 0.2 this usually yields offsets 0 to 0.8, i.e. feelers at
		// z 0.6 to 1.4; float accumulation can shift the count by one.
		for (float offset = 0f; offset < jumpMax.x; offset += feelerIncrement) {
			_feeler.Add(new FeelerClass(this, new Vector3(0f, 0f, offset + forwardOffset), feelerMask));
		}
		// Adds a feeler at the full horizontal reach so the farthest possible jump is always
		// probed.
		_feeler.Add(new FeelerClass(this, new Vector3(0f, 0f, jumpMax.x + forwardOffset + float.Epsilon), feelerMask));
		// Corner feelers sit diagonally ahead, offset sideways by the same amount as forward;
		// MoveCharacter uses them to steer.
		_feelerFrontLeft = new FeelerClass(this, new Vector3(-forwardOffset, 0f, forwardOffset), feelerMask);
		_feelerFrontRight = new FeelerClass(this, new Vector3(forwardOffset, 0f, forwardOffset), feelerMask);
		// Probes straight down from the character's own position, with no overlap checks.
		_feelerDown = new FeelerClass(this, Vector3.zero, feelerMask, downOnly: true);
	}

	protected virtual void Update() {
		// Speed eases toward zero rather than stopping instantly, and no steering, controller move
		// or ground check happens this frame.
		if (!CanMove()) {
			SetSpeed(0f);
			return;
		}
		if (HasDestinationTransform()) {
			// Uses horizontal distance only, so height differences never block arrival. Arrival is
			// checked just once per destination because _destinationReached is set.
			if (!_destinationReached && Vector2.Distance(transform.position.xz(), _destinationTransform.position.xz()) < _destinationRadius) {
				if (DestinationIsContinuous()) {
					SetSpeed(0f);
				} else {
					DestinationReached();
				}
			} else {
				MoveCharacter();
			}
		} else {
			MoveCharacter();
		}
		// SetClimbing disables the controller, so the subclass move is skipped during a climb.
		if (_CharacterController.enabled) {
			MoveCharacterController();
		}
		GroundCheck();
	}

	protected abstract void MoveCharacterController();

	protected virtual float SpeedMultiplier() {
		return 1f;
	}

	protected virtual void MoveCharacter() {
		// Eases to a stop while turning to a wall or when there is nowhere to go.
		if (_preparingToClimb || !HasDestinationTransform()) {
			SetSpeed(0f);
			return;
		}
		if (_climbing) {
			SetSpeed(SpeedMultiplier());
			return;
		}
		Vector3 direction = Vector3.ProjectOnPlane(_destinationTransform.position - transform.position, Vector3.up).normalized;
		// Forward means the destination lies within 90 degrees of the current facing; otherwise
		// the character turns on the spot.
		bool movingForward = Vector2.Dot(direction.xz(), transform.forward.xz()) > 0f;
		// Corner steering is used only when the path ahead is clear; _feeler[0] still holds last
		// frame's state here, because FeelerCheck runs afterwards.
		if (movingForward && !_blocked && !_feeler[0].blocked) {
			_feelerFrontLeft.UpdateFeeler();
			_feelerFrontRight.UpdateFeeler();
			// A positive angle about up turns clockwise seen from above, so a blocked left corner
			// steers 45 degrees right and a blocked right corner steers left.
			if (_feelerFrontLeft.blocked && !_feelerFrontRight.blocked) {
				direction = Quaternion.AngleAxis(45f, transform.up) * direction;
			} else if (_feelerFrontRight.blocked && !_feelerFrontLeft.blocked) {
				direction = Quaternion.AngleAxis(-45f, transform.up) * direction;
			}
		}
		RotateTowards(direction);
		FeelerCheck();
		// FeelerCheck may have just set _jumping, or IgnoreSmallGap may have overwritten
		// _feeler[0].state; the branches below read the updated values.
		if (_jumping) {
			StartJump();
		} else if (!movingForward) {
			SetSpeed(0f);
		} else if (_feeler[0].state == FeelerClass.State.ledge) {
			SetSpeed(0f, quick: true);
			if (OnBlocked != null && !_blocked) {
				_blocked = true;
				OnBlocked();
			}
		} else if (_feeler[0].blocked) {
			SetSpeed(0f);
			if (OnBlocked != null && !_blocked) {
				_blocked = true;
				OnBlocked();
			}
		} else {
			SetSpeed(SpeedMultiplier());
			_blocked = false;
		}
	}

	/// <summary>
	/// An exact match returns at once. Otherwise speed rises by _acceleration * deltaTime *
	/// distance, so with no destination (distance 0) it never rises; it falls by _deceleration *
	/// deltaTime. Example: current 0, distance 2, deltaTime 0.02 gives 0.04; current 0.5 while
	/// decelerating gives 0.3.
	/// </summary>
	public virtual void SetSpeed(float desiredSpeed, bool quick = false) {
		if (_currentSpeed == desiredSpeed) {
			return;
		}
		if (quick) {
			_currentSpeed = desiredSpeed;
			return;
		}
		float distance = 0f;
		if (_destinationTransform) {
			distance = Vector3.Distance(_destinationTransform.position, transform.position);
		}
		if (Mathf.Approximately(desiredSpeed, _currentSpeed)) {
			_currentSpeed = desiredSpeed;
		} else if (desiredSpeed > _currentSpeed) {
			_currentSpeed = Mathf.Clamp01(_currentSpeed + _acceleration * Time.deltaTime * distance);
		} else {
			_currentSpeed = Mathf.Clamp01(_currentSpeed - _deceleration * Time.deltaTime);
		}
	}

	protected virtual void StartClimbAnimation() {
	}

	protected virtual bool ShouldOrientToClimb() {
		return true;
	}

	/// <summary>
	/// Runs on every MoveCharacter frame while _jumping is set and the character is neither
	/// climbing nor preparing to climb.
	/// </summary>
	protected virtual void StartJump() {
		Vector3 toDestination = Vector3.ProjectOnPlane(_destinationTransform.position - transform.position, Vector3.up);
		// Turning more than 45 degrees away from the destination cancels the jump.
		if (!(Vector3.Angle(toDestination, transform.forward) <= 45f)) {
			_jumping = false;
			return;
		}
		float jumpDistance = Vector2.Distance(transform.position.xz(), _jumpToPos.xz());
		if (ShouldOrientToClimb()) {
			// Casts horizontally from the character's x,z at half a unit below the target height,
			// reaching 0.5 past the straight-line distance, to find the wall face to climb.
			Vector3 origin = new Vector3(transform.position.x, _jumpToPos.y - 0.5f, transform.position.z);
			Vector3 flatDirection = _jumpToPos - transform.position;
			flatDirection.y = 0f;
			if (Physics.Raycast(origin, flatDirection, out var hitInfo, Vector3.Distance(origin, _jumpToPos) + 0.5f, _climbableMask)) {
				// Faces into the wall: the negated hit normal, flattened.
				_climbFacing = Vector3.ProjectOnPlane(-hitInfo.normal, Vector3.up);
				_currentClimbingObject = hitInfo.transform.gameObject;
				if (_currentClimbingObject != null) {
					// When the collider has a rigidbody, the event reports the rigidbody's object
					// rather than the collider's.
					if (hitInfo.collider.attachedRigidbody == null) {
						if (OnClimbObject != null) {
							OnClimbObject(_currentClimbingObject);
						}
					} else if (OnClimbObject != null) {
						OnClimbObject(hitInfo.collider.attachedRigidbody.gameObject);
					}
				}
			} else {
				Debug.LogWarning("<color=red>raycast can't find climb target. This shouldn't happen...</color>");
				_jumping = false;
				return;
			}
			// The coroutine sets _preparingToClimb, which keeps MoveCharacter idle until the turn
			// ends and the animation starts.
			StartCoroutine(OrientToClimbingWall());
			return;
		}
		_climbFacing = transform.forward;
		// Without orienting, the current facing is kept, and the animation only starts when the
		// target is more than feeler0dist away horizontally.
		if (jumpDistance > feeler0dist) {
			StartClimbAnimation();
		} else {
			_jumping = false;
		}
	}

	/// <summary>
	/// Skipped while climbing or jumping, so the ground object is kept unchanged through a climb.
	/// </summary>
	private void GroundCheck() {
		if (_climbing || _jumping) {
			return;
		}
		// A 0.1 radius sphere from jumpMin above the feet travels 2 * jumpMin down; with jumpMin
		// 0.25 it covers 0.25 above to 0.25 below the feet, plus the radius.
		bool hitGround = Physics.SphereCast(transform.position + Vector3.up * jumpMin, 0.1f, -Vector3.up, out var hitInfo, jumpMin * 2f, groundMask);
		GameObject groundObject = null;
		if (hitGround) {
			// Preferring the rigidbody's object makes a multi-collider moving body report as one
			// ground object.
			if (hitInfo.collider.attachedRigidbody == null) {
				groundObject = hitInfo.collider.gameObject;
			} else {
				groundObject = hitInfo.collider.attachedRigidbody.gameObject;
			}
			_lastGroundedPos = transform.position;
		} else if (Vector3.Distance(_lastGroundedPos, transform.position) > feelerIncrement * 2f) {
			_feeler[0].UpdateFeeler();
			_feelerDown.UpdateFeeler();
			if (_feelerDown.state == FeelerClass.State.ledge && _feeler[0].state == FeelerClass.State.ledge) {
				transform.position = _lastGroundedPos;
				groundObject = _lastKnownGroundObject;
				SetSpeed(0f, quick: true);
				Debug.Log("<color=red>character snapped to last known ground:</color> " + base.name);
			}
		}
		SetCurrentGroundObject(groundObject);
	}

	protected virtual void OnGroundChanged() {
	}

	public bool IsGrounded() {
		// Unity's bool conversion: a destroyed ground object counts as not grounded.
		return _currentGroundObject;
	}

	private void SetCurrentGroundObject(GameObject groundObject) {
		// Reacts only to a change. OnLeaveObject sees the old ground and OnStandingOnObject the
		// new one; a null new ground leaves _lastKnownGroundObject untouched.
		if (!(_currentGroundObject == groundObject)) {
			_onEvenGround = _currentGroundObject && _feeler[0].walkable;
			if (_currentGroundObject != null && OnLeaveObject != null) {
				OnLeaveObject(_currentGroundObject);
			}
			_currentGroundObject = groundObject;
			if (_currentGroundObject != null) {
				_lastKnownGroundObject = _currentGroundObject;
				if (OnStandingOnObject != null) {
					OnStandingOnObject(_currentGroundObject);
				}
			}
			OnGroundChanged();
		}
	}

	protected System.Collections.IEnumerator OrientToClimbingWall() {
		_preparingToClimb = true;
		// Turns a step per frame until within 15 degrees, then snaps exactly to the wall facing
		// before animating.
		while (Vector3.Angle(transform.forward, _climbFacing) > 15f) {
			RotateTowards(_climbFacing);
			yield return null;
		}
		transform.forward = _climbFacing;
		StartClimbAnimation();
		_preparingToClimb = false;
	}

	private System.Collections.IEnumerator OrientToDestinationTransform() {
		// Disabling movement makes Update ease speed to zero and skip steering during the turn.
		// The target facing is read once before the first yield, and the loop ends within 5
		// degrees without a final snap.
		SetCanMove(val: false);
		Vector3 forward = Vector3.ProjectOnPlane(_destinationTransform.forward, Vector3.up);
		while (Vector3.Angle(transform.forward, forward) > 5f) {
			RotateTowards(forward);
			yield return null;
		}
		SetCanMove(val: true);
	}

	protected virtual void LowClimbCheck() {
	}

	protected void FeelerCheck() {
		// Everything is decided by the nearest feeler. Crouch and wall fall to default and do
		// nothing, while normal defers to the LowClimbCheck hook.
		_feeler[0].UpdateFeeler();
		switch (_feeler[0].state) {
		case FeelerClass.State.normal:
			LowClimbCheck();
			break;
		case FeelerClass.State.jump:
			JumpTo(_feeler[0].hitPos);
			break;
		default:
			return;
		case FeelerClass.State.drop:
		{
			// A drop is only acted on if some farther feeler has a surface that is neither a drop
			// nor a ledge.
			bool foundLanding = false;
			for (int i = 1; i < _feeler.Count; i++) {
				_feeler[i].UpdateFeeler();
				foundLanding |= ((_feeler[i].state != FeelerClass.State.drop) && (_feeler[i].state != FeelerClass.State.ledge));
			}
			if (!foundLanding) {
				break;
			}
			for (int i = 1; i < _feeler.Count; i++) {
				// When the next feeler is walkable, the gap is treated as small: feeler 0 takes
				// its state, and MoveCharacter then walks on instead of stopping.
				if (i == 1 && _feeler[i].walkable) {
					_feeler[0].IgnoreSmallGap(_feeler[i]);
					break;
				}
				// Otherwise it jumps to the first unblocked spot above the drop floor. Example:
				// feeler 0 hits 1 below, feeler 1 is a ledge, feeler 2 is level ground, so the
				// jump targets feeler 2.
				if (!_feeler[i].blocked && _feeler[i].hitPos.y > _feeler[0].hitPos.y) {
					JumpTo(_feeler[i].hitPos);
					break;
				}
			}
			break;
		}
		case FeelerClass.State.ledge:
		{
			// Feelers are refreshed one at a time as the scan goes, so those past the chosen one
			// keep stale states.
			for (int i = 1; i < _feeler.Count; i++) {
				_feeler[i].UpdateFeeler();
				if (i == 1 && _feeler[i].walkable) {
					_feeler[0].IgnoreSmallGap(_feeler[i]);
					break;
				}
				// Any unblocked spot qualifies here, including a drop lower than the character.
				if (!_feeler[i].blocked) {
					JumpTo(_feeler[i].hitPos);
					break;
				}
			}
			break;
		}
		case FeelerClass.State.steepwall:
		{
			Vector3 hitPos = _feeler[0].hitPos;
			// For a RoundTop steep surface it jumps to feeler 0's position, raised to the highest
			// jump hit seen beyond it.
			if (_feeler[0].roundTop) {
				for (int i = 1; i < _feeler.Count; i++) {
					_feeler[i].UpdateFeeler();
					if (_feeler[i].state == FeelerClass.State.jump && hitPos.y < _feeler[i].hitPos.y) {
						hitPos.y = _feeler[i].hitPos.y;
					}
				}
				JumpTo(hitPos);
				break;
			}
			for (int i = 1; i < _feeler.Count; i++) {
				_feeler[i].UpdateFeeler();
				// Otherwise it skips the run of steep feelers; the first other state either gives
				// a jump target or ends the search.
				if (_feeler[i].state != FeelerClass.State.steepwall) {
					if (_feeler[i].state == FeelerClass.State.jump) {
						JumpTo(_feeler[i].hitPos);
					}
					break;
				}
			}
			break;
		}
		}
	}

	protected void JumpTo(Vector3 pos) {
		_jumping = true;
		_jumpToPos = pos;
		// The optional marker is moved to show the chosen target.
		if (jumpToMarker) {
			jumpToMarker.transform.position = pos;
		}
	}

	protected virtual void RotateTowards(Vector3 dir) {
		Quaternion rotation = transform.rotation;
		Quaternion targetRotation = Quaternion.LookRotation(dir);
		// Slerp covers turningSpeed * deltaTime of the remaining turn per frame, e.g. 5 * 0.02 =
		// 10%. Pitch and roll are then zeroed so the character stays upright.
		rotation = Quaternion.Slerp(rotation, targetRotation, turningSpeed * Time.deltaTime);
		Vector3 eulerAngles = rotation.eulerAngles;
		eulerAngles.z = 0f;
		eulerAngles.x = 0f;
		rotation = Quaternion.Euler(eulerAngles);
		transform.rotation = rotation;
	}

	public void TurnToFaceTransform(Transform t) {
		Vector3 direction = t.position - transform.position;
		// Starts the turn without waiting; TurnToFaceTransformRoutine lets a caller yield until it
		// ends.
		StartCoroutine(TurnToFace(direction));
	}

	public System.Collections.IEnumerator TurnToFaceTransformRoutine(Transform t) {
		Vector3 direction = t.position - transform.position;
		yield return StartCoroutine(TurnToFace(direction));
	}

	public System.Collections.IEnumerator TurnToFace(Vector3 direction) {
		// The direction is flattened and fixed at call time; the turn stops within 15 degrees with
		// no final snap.
		Vector3 directionCopy = direction;
		directionCopy.y = 0f;
		while (Vector3.Angle(transform.forward, directionCopy) > 15f) {
			RotateTowards(directionCopy);
			yield return null;
		}
	}

	public float GetSlopeLimit() {
		return _CharacterController.slopeLimit;
	}

	public Vector3 GetJumpToPosition() {
		return _jumpToPos;
	}

	public virtual void SetClimbing(bool val) {
		_climbing = val;
		// The controller is off while climbing, and ending a climb also ends the jump state.
		ToggleCharacterController(!val);
		if (!val) {
			_jumping = false;
		}
	}

	public bool IsClimbing() {
		return _climbing;
	}

	public void SetDestinationTransform(Transform t, bool orient = false, float radius = 0.2f) {
		// A null transform clears the destination but leaves orient, radius and
		// _destinationReached as they were.
		_destinationTransform = t;
		if (t) {
			_orientToDestination = orient;
			_destinationRadius = radius;
			_destinationReached = false;
		}
	}

	public void RemoveDestinationTransform(Transform t) {
		// Clears only if the destination is still this one, so a newer destination is kept.
		if (_destinationTransform == t) {
			_destinationTransform = null;
		}
	}

	public void ClearDestinationTransform() {
		_destinationTransform = null;
	}

	public bool HasDestinationTransform() {
		return _destinationTransform;
	}

	public bool DestinationTransformIs(Transform t) {
		return _destinationTransform == t;
	}

	public void AddContinuousDestination(Transform t) {
		// Ignores null and duplicates.
		if (!t || _continuousDestinations.Contains(t)) {
			return;
		}
		_continuousDestinations.Add(t);
	}

	public void RemoveContinuousDestination(Transform t) {
		if (t) {
			_continuousDestinations.Remove(t);
		}
	}

	public bool DestinationIsContinuous() {
		if (!_destinationTransform) {
			return false;
		}
		return _continuousDestinations.Contains(_destinationTransform);
	}

	public virtual void DestinationReached() {
		// With orienting, OnReachedDestination fires from the coroutine after the turn, otherwise
		// it fires at once. The coroutine reads the destination's forward before its first yield,
		// so clearing the destination below does not disturb the turn.
		_destinationReached = true;
		if (HasDestinationTransform() && _orientToDestination) {
			StartCoroutine(DestinationReachedRoutine());
		} else if (OnReachedDestination != null) {
			OnReachedDestination();
		}
		// A listener that set a new destination has cleared _destinationReached; that one stays.
		if (_destinationReached) {
			SetDestinationTransform(null);
		}
	}

	private System.Collections.IEnumerator DestinationReachedRoutine() {
		yield return StartCoroutine(OrientToDestinationTransform());
		if (OnReachedDestination != null) {
			OnReachedDestination();
		}
	}

	public void ToggleCharacterController(bool on) {
		_CharacterController.enabled = on;
	}

	public virtual void ParentToGround() {
		// Priority order: the climbing object while climbing, then current ground, then last known
		// ground. Static objects unparent instead, so the character follows only non-static
		// objects it stands on.
		if (_climbing && _currentClimbingObject) {
			if (_currentClimbingObject.isStatic) {
				ParentToNull();
				if (debugParenting) {
					Debug.Log("_currentClimbingObject is static.");
				}
			} else {
				transform.parent = _currentClimbingObject.transform;
				if (debugParenting) {
					Debug.Log(base.name + " parented to _currentClimbingObject: " + _currentClimbingObject.name);
				}
			}
		} else if (_currentGroundObject) {
			if (_currentGroundObject.isStatic) {
				ParentToNull();
				if (debugParenting) {
					Debug.Log("_currentGroundObject is static.");
				}
			} else {
				transform.parent = _currentGroundObject.transform;
				if (debugParenting) {
					Debug.Log(base.name + " parented to _currentGroundObject: " + _currentGroundObject.name);
				}
			}
		} else if (_lastKnownGroundObject) {
			if (_lastKnownGroundObject.isStatic) {
				ParentToNull();
				if (debugParenting) {
					Debug.Log("_lastKnownGroundObject is static.");
				}
			} else {
				transform.parent = _lastKnownGroundObject.transform;
				if (debugParenting) {
					Debug.Log(base.name + " parented to _lastKnownGroundObject: " + _lastKnownGroundObject.name);
				}
			}
		} else {
			ParentToNull();
			if (debugParenting) {
				Debug.Log("no ground object found.");
			}
		}
	}

	public void ParentToNull() {
		transform.parent = null;
		// Resets local scale to one after leaving a parent.
		transform.localScale = Vector3.one;
		if (debugParenting) {
			Debug.Log(base.name + " parented to null.");
		}
	}

	public GameObject GetCurrentGroundObject() {
		return _currentGroundObject;
	}

	public GameObject GetCurrentClimbingObject() {
		return _currentClimbingObject;
	}

	public GameObject GetLastKnownGroundObject() {
		return _lastKnownGroundObject;
	}

	public void SetCanMove(bool val) {
		_canMove = val;
	}

	public bool CanMove() {
		return _canMove;
	}

	public Vector3 GetVelocity() {
		// Facing times the 0..1 speed fraction, not a world-unit velocity.
		return transform.forward * _currentSpeed;
	}

	public float GetSpeed() {
		return _currentSpeed;
	}

	[System.Serializable]
	protected class FeelerClass {
		public enum State {
			normal,
			crouch,
			jump,
			drop,
			steepwall,
			ledge,
			wall
		}

		private BaseCharacterController _character;
		private Vector3 _pos;
		private bool _downOnly;
		private float _height;
		private int _layer;
		private bool _drawGizmo;
		private LayerMask _feelerMask;
		private bool _roundTop;
		/// <summary>
		/// Starts as ledge and stays so until the first UpdateFeeler.
		/// </summary>
		public State state {
			get;
			private set;
		}
		/// <summary>
		/// Ledge, wall and steepwall are blocked; normal and crouch are walkable; jump and drop are
		/// neither.
		/// </summary>
		public bool blocked {
			get {
				if (state != State.ledge && state != State.wall) {
					return state == State.steepwall;
				}
				return true;
			}
		}
		public bool walkable {
			get {
				if (state != State.normal) {
					return state == State.crouch;
				}
				return true;
			}
		}
		public int layer => _layer;
		/// <summary>
		/// _height is the hit's height relative to the character's feet, so this is the probe point
		/// moved to the hit surface.
		/// </summary>
		public Vector3 hitPos => _relativePos + new Vector3(0f, _height, 0f);
		public float posZ => _pos.z;
		public bool roundTop => _roundTop;
		private Vector3 _relativePos => _character.transform.TransformPoint(_pos);
		public FeelerClass(BaseCharacterController character, Vector3 pos, LayerMask feelerMask, bool downOnly = false) {
			_character = character;
			_pos = pos;
			_downOnly = downOnly;
			_height = 0f;
			state = State.ledge;
			_feelerMask = feelerMask;
		}

		public void IgnoreSmallGap(FeelerClass nextFeeler) {
			// Copies only the state; height, layer and roundTop stay from this feeler's own cast.
			state = nextFeeler.state;
		}

		public void UpdateFeeler() {
			// By default the ray starts jumpMax.y + 0.1 above the probe point and reaches the same
			// depth below; with jumpMax.y 2.5 that is 2.6 up to 2.6 down. Down-only probes start
			// at the point and reach jumpMax.y + 0.1 down.
			Vector3 origin = _relativePos + new Vector3(0f, _character.jumpMax.y + 0.1f, 0f);
			float maxDistance = _character.jumpMax.y * 2f + 0.2f;
			if (_downOnly) {
				origin = _relativePos;
				maxDistance = _character.jumpMax.y + 0.1f;
			}
			_layer = 0;
			_height = 0f;
			_roundTop = false;
			bool hitWall = false;
			bool mustCrouch = false;
			// Something at the ray origin means an overhang: if crouch height is clear the state
			// is crouch and the cast continues, otherwise it is a wall and the method returns.
			if (!_downOnly && Physics.CheckSphere(origin, 0.1f, _feelerMask)) {
				Vector3 position = _relativePos + new Vector3(0f, _character.crouchHeight, 0f);
				if (Physics.CheckSphere(position, 0.1f, _feelerMask)) {
					state = State.wall;
					hitWall = true;
				} else {
					state = State.crouch;
					mustCrouch = true;
				}
			}
			if (hitWall) {
				return;
			}
			// Checks run in order: noWalk layer, non-ground layer, too-steep slope, rise, fall.
			// Example with jumpMin 0.25 and dropMin 0.5: ground 0.3 above is jump, 0.3 below is
			// normal, 0.6 below is drop.
			if (Physics.Raycast(origin, -Vector3.up, out var hitInfo, maxDistance, _feelerMask)) {
				_layer = hitInfo.collider.gameObject.layer;
				_height = hitInfo.point.y - _character.transform.position.y;
				if (_character.noWalkMask.IncludesLayer(_layer)) {
					state = State.ledge;
				} else if (!_character.groundMask.IncludesLayer(_layer)) {
					if (_height < 0f) {
						state = State.ledge;
					} else {
						state = State.wall;
					}
				} else if (Vector3.Angle(Vector3.up, hitInfo.normal) > _character.GetSlopeLimit()) {
					if (_height < 0f) {
						state = State.ledge;
					} else {
						state = State.steepwall;
						// roundTop is set only when the hit collider's object has a RoundTop
						// component.
						_roundTop = hitInfo.collider.GetComponent<RoundTop>();
					}
				} else if (_height >= _character.jumpMin && !mustCrouch) {
					if (_character.noClimbMask.IncludesLayer(_layer)) {
						state = State.wall;
					} else {
						state = State.jump;
					}
				} else if (_height <= -_character.dropMin) {
					state = State.drop;
				} else {
					state = (mustCrouch ? State.crouch : State.normal);
				}
			} else {
				// Nothing within range below counts as a ledge.
				state = State.ledge;
			}
		}
	}

	/// <summary>
	/// Ground and climb events pass the object involved; movement events carry no data.
	/// </summary>
	public delegate void CharacterGroundedEvent(GameObject g);

	public delegate void CharacterMovementEvent();
}
