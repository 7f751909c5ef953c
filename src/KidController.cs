/*
 * Drives the kid on top of BaseCharacterController. Each frame MoveCharacter picks one of three
 * paths: ladder movement, steering toward a target object with feeler-based avoidance, or the base
 * movement followed by a ladder start check. Ladder and pressure plate triggers fill currentLadder
 * and currentPlate, which the ladder routines, parenting and SetClimbing read and clear. A
 * separate attention system runs from Update after the base update. It turns the kid toward an
 * attention target, falls back to the camera center after idling, and can run a coroutine that
 * alternates gaze between player and a pointed-at target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PrineVia;
using System.Linq;

public class KidController : BaseCharacterController
{
	/// <summary>
	/// Set by OnTriggerEnter when a pressure plate trigger is entered; SetClimbing forces the
	/// plate's trigger exit and clears it when a climb starts.
	/// </summary>
	public PressurePlate currentPlate;

	public Ladder currentLadder;
	/// <summary>
	/// Written only through SetOnLadder, so the animator's ladder flag stays in step with it.
	/// </summary>
	private bool _onLadder;

	[Header("Gizmos")]
	public bool drawViewAngleGizmo;

	/// <summary>
	/// UpdateAttention only counts idle time while this is above zero, so zero or less turns off
	/// the idle look at the camera.
	/// </summary>
	[Tooltip("Turn to look at the camera after being idle for this many seconds")]
	public float lookAtCameraIdleTime = 2.0f;
	[Tooltip("Maximum time kid will keep an attention target")]
	public float attentionMaxTime = 2.0f;

	/// <summary>
	/// UpdateAttention ramps angular speed up while the yaw gap to the attention target exceeds
	/// this, and back toward zero otherwise.
	/// </summary>
	[Tooltip("Max angle kid will turn head before reorienting body")]
	float maxHeadTurn = 60f;

	/// <summary>
	/// Init takes the first feeler whose posZ reaches this distance as the low-climb feeler.
	/// </summary>
	[Tooltip("distance from wall kid will start a low climb, to make it more fluid")]
	public float lowClimbDist = 0.75f;

	/// <summary>
	/// Ladder trigger colliders currently overlapped, without duplicates; OnTriggerExit removes
	/// them one by one and ClearCurrentLadder empties the list at once.
	/// </summary>
	List<Collider> _currentLadderTrigger = new List<Collider>();

	public float ladderAscendSpeed = 1;
	public float ladderDescendSpeed = 1;

	bool _canControl = true;

	// how high platforms can be for kid to climb them while walking
	float _lowClimbHeight = 0.5f;
	/// <summary>
	/// Bounds rise from low to struggle; GetClimbHeightBasedOnValue returns the first band whose
	/// bound the height does not exceed.
	/// </summary>
	float _mediumClimbHeight = 1.0f;
	float _highClimbHeight = 1.5f;
	float _struggleClimbHeight = 2.5f;

	public CharacterGroundedEvent OnGrabClimbLedge;

	/// <summary>
	/// Stays -1 until Init finds a feeler far enough forward; LowClimbCheck does nothing while this
	/// is below 1.
	/// </summary>
	int _lowClimbFeelerIndex = -1;

	/// <summary>
	/// Last grounded value sent to the animator, so OnGroundChanged only sends changes.
	/// </summary>
	bool _wasGrounded = true;

	bool _canBeParentedToGround = true;

	/// <summary>
	/// Built in Init as a one-bit mask; OnGroundChanged tests the current ground object's layer
	/// against it.
	/// </summary>
	LayerMask _narrowGroundMask;

	/// <summary>
	/// Horizontal distance at which SpeedMultiplier reaches full speed; nearer destinations scale
	/// speed down linearly.
	/// </summary>
	float _maxMoveMag = 1.5f;
	float _desiredSpeed = 0f;

	Transform _attentionTarget;
	Transform _pointTarget;
	/// <summary>
	/// Chosen in SetAttentionTargetWithReaction from which side of the camera's right axis the
	/// target lies.
	/// </summary>
	bool _pointingWithLeftHand;

	/// <summary>
	/// Full view cone angles in degrees; Init halves them because the view checks measure the angle
	/// from forward to one side only. For example, 180 becomes 90, so anything in the front half
	/// counts as in view.
	/// </summary>
	float _maxViewHorizontalAngle = 180f;
	float _maxViewHorizontalHalfAngle;

	float _maxViewVerticalAngle = 130f;
	float _maxViewVerticalHalfAngle;

	float _maxViewPointAngle = 180f;
	float _maxViewPointHalfAngle;

	float _idleTime;
	float _attentionCountdown;
	bool _canRotateTowardAttentionTarget = true;
	/// <summary>
	/// Targets nearer than this get the near reaction; the check compares squared distance (6 gives
	/// 36) and so needs no square root.
	/// </summary>
	float _nearReactionMaxDist = 6f;
	float _sqrNearReactionMaxDist;
	bool _pointing;

	/// <summary>
	/// Kept so a new reaction can stop the previous gaze coroutine before starting another.
	/// </summary>
	IEnumerator _lookBackAndForthRoutine;
	bool _canLookAtPlayer;

	/// <summary>
	/// Seconds left before a kid standing still while heading to a target object gives up; reset to
	/// 5 whenever he moves.
	/// </summary>
	float _stuckCountdown;

	/// <summary>
	/// A 0 to 1 ramp that scales the yaw gap sent to the animator in UpdateAttention.
	/// </summary>
	float _currentAngularSpeed = 0;

	/// <summary>
	/// While false, SetAttentionTarget and UpdateAttention do nothing; SetClimbing turns this off
	/// for the length of a climb.
	/// </summary>
	bool _attentionEnabled = true;

	/// <summary>
	/// Side feelers placed beside the body in SetupFeelers; only obstacle avoidance reads them.
	/// </summary>
	FeelerClass _feelerLeft;
	FeelerClass _feelerRight;

	Kid __Kid;
	/// <summary>
	/// Fetches the Kid component on first access and caches it.
	/// </summary>
	protected Kid _Kid
	{
		get
		{
			if(!__Kid)
				__Kid = GetComponent<Kid>();
			return __Kid;
		}
	}

	/// <summary>
	/// This override applies only gravity, straight down through the CharacterController.
	/// </summary>
	protected override void MoveCharacterController()
	{
		_CharacterController.Move(Vector3.down * _gravity * Time.deltaTime);
	}

	public override void Init()
	{
		_maxViewHorizontalHalfAngle = _maxViewHorizontalAngle / 2f;
		_maxViewPointHalfAngle = _maxViewPointAngle / 2f;
		_maxViewVerticalHalfAngle = _maxViewVerticalAngle / 2f;
		_sqrNearReactionMaxDist = _nearReactionMaxDist * _nearReactionMaxDist;

		// Shifting 1 by the layer number turns it into a LayerMask with that single layer.
		_narrowGroundMask = 1 << Layers.narrowGround;

		base.Init();

		// Picks the first feeler whose posZ is at least lowClimbDist. For example, with feelers at
		// 0.25, 0.5, 0.75 and 1.0 and lowClimbDist 0.75, the index is 2. If no feeler reaches that
		// distance, the index stays -1.
		for(int i = 0; i < _feeler.Count; ++i)
		{
			if(_feeler[i].posZ >= lowClimbDist && _lowClimbFeelerIndex < 0)
				_lowClimbFeelerIndex = i;
		}
	}

	protected override void SetupFeelers()
	{
		base.SetupFeelers();

		// jump feelers (slightly outside of the character controller collider)
		float jumpFeelerOffsetX = (_CharacterController.bounds.extents.z + _CharacterController.center.z + feeler0dist) * 1.7f;
		_feelerLeft = new FeelerClass(this, Vector3.right * -jumpFeelerOffsetX, feelerMask, false);
		_feelerRight = new FeelerClass(this, Vector3.right * jumpFeelerOffsetX, feelerMask, false);
	}

	/// <summary>
	/// Passes this object's Rigidbody, CharacterController and KidController to AddComponent on the
	/// target, then initialises the new controller. It also adds a thin box collider matching the
	/// controller's height and center.
	/// </summary>
	public void CopyComponentsTo(GameObject targetGO)
	{
		targetGO.AddComponent<Rigidbody>(GetComponent<Rigidbody>());
		targetGO.AddComponent<CharacterController>(_CharacterController);
		var kidController = targetGO.AddComponent<KidController>(this);
		kidController.Init();

		var charCol = targetGO.AddComponent<BoxCollider>();
		charCol.size = new Vector3(0.1f, _CharacterController.height, 0.1f);
		charCol.center = _CharacterController.center;
	}

	// angle in x,z plane
	float XZAngleDiff(Vector3 a, Vector3 b)
	{
		// Vector2.Angle is unsigned, from 0 to 180, so turns to the left and to the right give the
		// same value.
		return Vector2.Angle(a.xz(), b.xz());
	}

	/// <summary>
	/// Compares the directions from the destination and from the ladder toward the kid, flattened
	/// to XZ; a small angle means the ladder lies roughly toward the destination. Without a
	/// destination or ladder it returns 180, which LadderStartCheck rejects because it needs 90 or
	/// less.
	/// </summary>
	float LadderVsDestAngleDiff()
	{
		if(!_destinationTransform || !currentLadder)
			return 180;

		Vector3 destToKidDir = transform.position - _destinationTransform.position;
		Vector3 ladderToKidDir = transform.position - currentLadder.transform.position;

		return XZAngleDiff(destToKidDir, ladderToKidDir);
	}

	void SetOnLadder(bool onLadder, bool top = false)
	{
		_onLadder = onLadder;
		_Kid.Anim.SetOnLadder(onLadder, top);
	}

	void SetLadderSpeed(float speed)
	{
		_Kid.Anim.SetLadderSpeed(speed);
	}

	/// <summary>
	/// Ladder movement comes first. LadderStartCheck runs only in the base branch, so while a
	/// target object is set no ladder is mounted from here.
	/// </summary>
	protected override void MoveCharacter()
	{
		if(IsOnLadder())
		{
			MoveOnLadder();
		}
		// Kid's own movement logic
		else if(Kid.instance.HasTargetObject())
		{
			MoveCharacterWithObstacleAvoidance();
		}
		// Base character controller's movement logic
		else
		{
			base.MoveCharacter();

			LadderStartCheck();
		}
	}

	public void ResetStuckCountdown()
	{
		_stuckCountdown = 5.0f;
	}

	// Movement toward a target object, steering around obstacles with the side feelers.
	void MoveCharacterWithObstacleAvoidance()
	{
		// While preparing to climb, or with no destination, the kid eases to a stop.
		if(_preparingToClimb || !HasDestinationTransform())
		{
			SetSpeed(0f, quick: false);
			return;
		}

		// During a climb, speed follows the distance to the destination and all steering is
		// skipped.
		if(_climbing)
		{
			SetSpeed(SpeedMultiplier(), quick: false);
			return;
		}

		// Auto-unblock logic for kid that is struggling to reach a destination object.
		if(_currentSpeed < 0.1f)
		{
			// Only frames under 0.1 speed count down. After five consecutive seconds, the target
			// object is cancelled and the destination cleared.
			_stuckCountdown -= Time.deltaTime;
			if(_stuckCountdown < 0)
			{
				Debug.LogWarning("<color=red>STUCK TIMEOUT!</color> unsticking kid.");
				ResetStuckCountdown();
				Kid.instance.CancelTargetInteractiveObject();
				ClearDestinationTransform();
				return;
			}
		}
		else
		{
			ResetStuckCountdown();
		}

		// Obstacle avoidance code
		// ------------------------
		var desiredDir = Vector3.ProjectOnPlane(_destinationTransform.position - this.transform.position, Vector3.up).normalized;

		bool needAvoid = false;
		// A positive XZ dot means the destination is in front of the kid. Otherwise the kid only
		// turns toward it and stops, because the !needAvoid branch below sets speed to 0.
		needAvoid = Vector2.Dot(desiredDir.xz(), this.transform.forward.xz()) > 0;
		if(needAvoid)
		{
			// While already blocked, the feelers are not refreshed and no detour is added.
			if(!_blocked)
			{
				_feelerFrontLeft.UpdateFeeler();
				_feelerFrontRight.UpdateFeeler();
				_feelerLeft.UpdateFeeler();
				_feelerRight.UpdateFeeler();

				// A positive angle about up turns the heading clockwise seen from above, which is
				// to the right, away from a left-side hit. Both left feelers blocked turns 70
				// degrees; one turns 40. Left is tested first, so hits on both sides steer right.
				if(_feelerFrontLeft.blocked || _feelerLeft.blocked)
				{
					if(_feelerFrontLeft.blocked && _feelerLeft.blocked)
						desiredDir = Quaternion.AngleAxis(70f, this.transform.up) * desiredDir;
					else
						desiredDir = Quaternion.AngleAxis(40f, this.transform.up) * desiredDir;
				}
				else if(_feelerFrontRight.blocked || _feelerRight.blocked)
				{
					if(_feelerFrontRight.blocked && _feelerRight.blocked)
						desiredDir = Quaternion.AngleAxis(-70f, this.transform.up) * desiredDir;
					else
						desiredDir = Quaternion.AngleAxis(-40f, this.transform.up) * desiredDir;
				}
			}
		}

		// Rotation runs even when no movement follows.
		RotateTowards(desiredDir);

		FeelerCheck();

		// Jump and hop movement logic
		if(_jumping) 
			StartJump();
		else if(!needAvoid)
			SetSpeed(0f, quick: false);
		else if(_feeler[0].state == FeelerClass.State.ledge)
		{
			// A ledge ahead stops the kid at once, while a wall ahead eases him to a stop. Both
			// raise OnBlocked only once, until free movement clears _blocked.
			SetSpeed(0f, quick: true);

			// Wind Waker-ish kid fear is here
			// invalidate destination object, activate reticle
			if(OnBlocked != null && !_blocked)
			{
				_blocked = true;
				OnBlocked.Invoke();
			}
		}
		else if(_feeler[0].blocked)
		{
			SetSpeed(0f, quick: false);

			// Wind Waker-ish kid fear is here
			// invalidate destination object, activate reticle
			if(OnBlocked != null && !_blocked)
			{
				_blocked = true;
				OnBlocked.Invoke();
			}
		}
		else
		{
			// Only free movement clears _blocked, which re-enables feeler steering and the next
			// OnBlocked.
			SetSpeed(SpeedMultiplier(), quick: false);
			_blocked = false;
		}
	}

	/// <summary>
	/// Chooses a ladder speed each frame from where the destination lies. Above the kid, he climbs
	/// up, or near the top with ground beyond it he jumps onto the top. At or below the bottom, he
	/// climbs down until within jumpMin of it with ground found below, then leaves the ladder.
	/// Anywhere in between, he climbs down. With no destination, or while preparing to climb, the
	/// speed is 0.
	/// </summary>
	void MoveOnLadder()
	{
		float desiredSpeed = 0;

		if(!currentLadder)
		{
			Debug.Log("<color=red>lost current ladder</color>");
			SetOnLadder(false);
			SetClimbing(false);
		}
		else if(HasDestinationTransform() && !_preparingToClimb)
		{
			if(_destinationTransform.position.y > transform.position.y)
			{
				float ladderHeightDif = currentLadder.top.y - transform.position.y;

				// Jump up (!!!)
				if(ladderHeightDif < _mediumClimbHeight)
				{
					// Starts 0.1 forward and 0.1 up from the ladder top and casts 0.2 down,
					// confirming there is ground to land on before jumping.
					Vector3 ladderRayStart = currentLadder.top + (currentLadder.transform.forward + Vector3.up) * 0.1f;
					if(Physics.Raycast(ladderRayStart, -Vector3.up, 0.2f, groundMask))
					{
						SetOnLadder(false);
						JumpTo(currentLadder.top);
						_climbFacing = currentLadder.transform.forward;
						// Facing is forced to the ladder's forward before the climb animation
						// starts.
						transform.forward = _climbFacing;
						StartClimbAnimation();
					}
				}
				else
				{
					desiredSpeed = ladderAscendSpeed;
				}
			}
			else if(_destinationTransform.position.y <= currentLadder.bottom.y + 0.1f)
			{
				float ladderHeightDif = transform.position.y - currentLadder.bottom.y;

				// Kid is close enough to just hop off
				if(ladderHeightDif < jumpMin)
				{
					// If confirmed there's ground beneath us, we're okay to stop using the ladder.
					if(Physics.Raycast(transform.position, -Vector3.up, jumpMin * 2f, groundMask))
					{
						SetOnLadder(false, false);
						SetClimbing(false);
					}
				}
				// Kid doesn't need to climb anymore
				else
				{
					desiredSpeed = -ladderDescendSpeed;
				}
			}
			else
			{
				desiredSpeed = -ladderDescendSpeed;
			}
		}

		SetLadderSpeed(desiredSpeed);
	}

	/// <summary>
	/// Runs only with a ladder and a destination, with no climb under way, and with the ladder
	/// within 90 degrees of the destination direction as seen from the kid.
	/// </summary>
	void LadderStartCheck()
	{
		if(!currentLadder || !HasDestinationTransform() || _preparingToClimb || _climbing)
			return;

		float angleDiff = LadderVsDestAngleDiff();
		if(angleDiff > 90f)
			return;

		// A wall ahead, with the kid facing within 45 degrees of the ladder's forward and the
		// destination higher, mounts from the bottom. A ledge ahead, with the kid facing more than
		// 135 degrees away from it and the destination lower, mounts from the top and sets
		// climbing at once.
		float ladderToForwardAngle = XZAngleDiff(transform.forward, currentLadder.transform.forward);

		// Low climb
		if(_feeler[0].state == FeelerClass.State.wall)
		{
			// moving up
			if(_destinationTransform.position.y > transform.position.y && ladderToForwardAngle < 45f)
			{
				SetOnLadder(true);
				_climbFacing = currentLadder.transform.forward;
				SetSpeed(0f);

				// Sliding and orienting run as parallel coroutines while speed is held at zero.
				StartCoroutine(SlideToLadder());
				StartCoroutine(OrientToClimbingWall());
			}
		}
		// High climb
		else if(_feeler[0].state == FeelerClass.State.ledge)
		{
			// also only for down
			if(_destinationTransform.position.y < transform.position.y && ladderToForwardAngle > 135f)
			{
				SetOnLadder(true, true);
				SetClimbing(true);
				_climbFacing = currentLadder.transform.forward;
				SetSpeed(0f);

				StartCoroutine(SlideToLadder());
				StartCoroutine(OrientToClimbingWall());
			}
		}
	}

	IEnumerator SlideToLadder()
	{
		float progress = 0;
		Vector3 prevPos = transform.position;
		// Target is half a unit back from the ladder along its forward axis, at the kid's current
		// height; Lerp clamps progress past 1, so the last frame lands exactly on it.
		Vector3 targetPos = new Vector3(currentLadder.transform.position.x, transform.position.y, currentLadder.transform.position.z) - _climbFacing * 0.5f;
		while(progress < 1)
		{
			// Reaches the target in 0.25 seconds.
			progress += Time.deltaTime / 0.25f;

			transform.position = Vector3.Lerp(prevPos, targetPos, progress);
			yield return null;
		}
	}

	/// <summary>
	/// Hops onto a low step ahead. The first feeler's hit may rise at most 0.15 of its forward
	/// distance, no feeler from 1 up to the low-climb index may be a wall, and that feeler must be
	/// in the jump state with a hit height in the Low band. For example, posZ 0.5 with a hit 0.05
	/// up gives 0.1, which passes.
	/// </summary>
	protected override void LowClimbCheck()
	{
		// Make sure feeler and ground are close to this kid's height.
		if(_lowClimbFeelerIndex < 1)
			return;

		float relHeight = (_feeler[0].hitPos.y - transform.position.y) / _feeler[0].posZ;
		if(relHeight > 0.15f)
			return;

		// If anyone before me is a wall, bail.
		for(int i = 1; i < _lowClimbFeelerIndex + 1; ++i)
		{
			_feeler[i].UpdateFeeler();
			if(_feeler[i].state == FeelerClass.State.wall)
				return;
		}

		if(_feeler[_lowClimbFeelerIndex].state == FeelerClass.State.jump)
		{
			var climbHeightEnum = GetClimbHeightBasedOnValue(_feeler[_lowClimbFeelerIndex].hitPos.y - transform.position.y);
			if(climbHeightEnum == ClimbHeights.Low)
				JumpTo(_feeler[_lowClimbFeelerIndex].hitPos);
		}
	}

	/// <summary>
	/// Ends a hop by clearing climbing, then refreshes the front feeler and stops at once if it
	/// reports blocked.
	/// </summary>
	void HopLand()
	{		
		SetClimbing(false);
		_feeler[0].UpdateFeeler();
		if(_feeler[0].blocked)
			SetSpeed(0f, quick: true);		// stop moving if you hit something
	}

	/// <summary>
	/// Null clears the target, idle time and turn speed, and allows rotation again. Any other
	/// target replaces the current one only when none is set or ignorePrevious is true, and it
	/// restarts the countdown. Both cases do nothing while attention is disabled.
	/// </summary>
	public void SetAttentionTarget(Transform target, bool canRotateTowardTarget = true, bool ignorePrevious = true)
	{
		if(!_attentionEnabled) return;

		if(target == null)
		{
			_attentionTarget = null;
			_idleTime = 0;

			_currentAngularSpeed = 0;
			_Kid.Anim.SetAngularSpeed(0f);

			SetCanRotateTowardAttentionTarget(true);

			return;
		}

		if(!_attentionTarget || ignorePrevious)
		{
			_attentionTarget = target;
			_attentionCountdown = attentionMaxTime;

			SetCanRotateTowardAttentionTarget(canRotateTowardTarget);
		}
	}

	public void SetPointTarget(Transform target)
	{
		_pointTarget = target;
	}

	public bool HasPointTarget()
	{
		return _pointTarget != null;
	}

	public Transform GetPointTarget()
	{
		return _pointTarget;
	}

	public bool IsPointingWithLeftHand()
	{
		return _pointingWithLeftHand;
	}

	public void SetPointing(bool pointing)
	{
		_pointing = pointing;
	}

	public bool IsPointing()
	{
		return _pointing;
	}

	/// <summary>
	/// Stops walking and sets the target without body rotation. It then turns the root toward a
	/// blend of the camera center and target directions, plays a reaction, and restarts the gaze
	/// coroutine.
	/// </summary>
	public void SetAttentionTargetWithReaction(Transform target,
			bool canRotateTowardTarget = true, bool ignorePrevious = true)
	{
		ReticleKidNavArrow.instance.DeactivateNavArrow();
		SetDestinationTransform(null); /*Kid trying to point & walk at same time looked silly. */
		SetAttentionTarget(target, false, ignorePrevious);

		Vector3 playerDir = Vector3.ProjectOnPlane(TBCameraRig.instance.GetTBCenter().position - this.transform.position, Vector3.up).normalized;
		Vector3 targetDir = Vector3.ProjectOnPlane(target.position - this.transform.position, Vector3.up).normalized;
		// The average of two unit vectors lies between them but is shorter than 1. TurnToFaceRoot
		// reads only its heading through Atan2, so the length does not matter.
		Vector3 resultDir = (playerDir + targetDir) * .5f;
		Debug.DrawRay(transform.position, targetDir, Color.red, 20);
		Debug.DrawRay(transform.position, playerDir, Color.red, 20);
		Debug.DrawRay(transform.position, resultDir, Color.cyan, 20);
		StartCoroutine(Kid.instance.Controller.TurnToFaceRoot(resultDir));

		// Mathf.Sign returns 1 for zero, so a target straight ahead of the camera counts as
		// left-handed, the same as one on the camera's right.
		_pointingWithLeftHand = Mathf.Sign(Vector3.Dot(targetDir, ThirdPersonFollowCamera.instance.transform.right)) > 0;

		// Targets within 6 units (36 squared) get the near reaction; farther ones get the dramatic
		// point.
		Kid.instance.Anim.PlayReaction((target.position - transform.position).sqrMagnitude < _sqrNearReactionMaxDist ? NormalAReactionTypes.CuriousPeak : NormalAReactionTypes.DramaticPoint,
				_pointingWithLeftHand);

		SetPointTarget(target);

		if(_lookBackAndForthRoutine != null) StopCoroutine(_lookBackAndForthRoutine);
		_lookBackAndForthRoutine = LookBackAndForthBetweenPlayerAndTarget();
		StartCoroutine(_lookBackAndForthRoutine);
	}

	/// <summary>
	/// Waits for SetPointing(true), then one second. It then alternates attention between the
	/// camera center and the original target every 2 to 3 random seconds, switching each time only
	/// if that transform is within the horizontal half angle. Any movement, or a cleared attention
	/// target, ends it and clears both attention and point target.
	/// </summary>
	IEnumerator LookBackAndForthBetweenPlayerAndTarget()
	{
		Debug.Log("Look back and forth started");

		Transform initialTarget = _attentionTarget;
		float rand = 0;

		while(!_pointing)
		{
			yield return null;
		}

		IEnumerator waitRoutine = WaitRoutine(1.0f);
		// Stepping the wait by hand lets the speed and target checks run every frame and cut the
		// wait short.
		while(GetSpeed() < 0.01f && _attentionTarget != null && waitRoutine.MoveNext()) { yield return waitRoutine.Current; }
		
		while(GetSpeed() < 0.01f && _attentionTarget != null)
		{
			if(TransformWithinLateralAngleOfForward(TBCameraRig.instance.GetTBCenter(), _maxViewHorizontalHalfAngle))
			{
				SetAttentionTarget(TBCameraRig.instance.GetTBCenter(), false);
			}
			rand = UnityEngine.Random.Range(2.0f, 3.0f);
			waitRoutine = WaitRoutine(rand);
			while(GetSpeed() < 0.01f && _attentionTarget != null && waitRoutine.MoveNext()) { yield return waitRoutine.Current; }

			if(TransformWithinLateralAngleOfForward(initialTarget, _maxViewHorizontalHalfAngle))
			{
				SetAttentionTarget(initialTarget, false);
			}
			rand = UnityEngine.Random.Range(2.0f, 3.0f);
			waitRoutine = WaitRoutine(rand);
			while(GetSpeed() < 0.01f && _attentionTarget != null && waitRoutine.MoveNext()) { yield return waitRoutine.Current; }
		}

		SetAttentionTarget(null);
		SetPointTarget(null);
	}

	/// <summary>
	/// Yields frames until scaled game time passes the duration.
	/// </summary>
	IEnumerator WaitRoutine(float duration)
	{
		float startTime = Time.time;
		float endTime = startTime + duration;

		while(Time.time < endTime)
		{
			yield return null;
		}
	}

	public Transform GetAttentionTarget()
	{
		return _attentionTarget;
	}

	public bool AttentionTargetInView()
	{
		return TransformWithinLateralAngleOfForward(_attentionTarget, _maxViewHorizontalHalfAngle) && TransformWithinVerticalAngleOfForward(_attentionTarget, _maxViewVerticalHalfAngle);
	}

	public bool TransformInView(Transform t)
	{
		return TransformWithinLateralAngleOfForward(t, _maxViewHorizontalHalfAngle) && TransformWithinVerticalAngleOfForward(t, _maxViewVerticalHalfAngle);
	}

	public bool PointTargetInView()
	{
		return TransformWithinLateralAngleOfForward(_pointTarget, _maxViewPointHalfAngle);
	}

	/// <summary>
	/// Height is ignored because the offset is flattened before measuring; a null transform counts
	/// as out of view.
	/// </summary>
	public bool TransformWithinLateralAngleOfForward(Transform t, float maxAngle)
	{
		if(t != null)
		{
			Vector3 dir = Vector3.ProjectOnPlane(t.position - this.transform.position, Vector3.up);
			return Vector3.Angle(dir, this.transform.forward) < maxAngle;
		}

		return false;
	}

	public bool TransformWithinVerticalAngleOfForward(Transform t, float maxAngle)
	{
		if(t != null)
		{
			// Measures from one unit above the kid's position and strips the sideways component,
			// so only the pitch relative to forward counts.
			Vector3 dir = Vector3.ProjectOnPlane(t.position - (this.transform.position + Vector3.up), this.transform.right);
			return Vector3.Angle(dir, this.transform.forward) < maxAngle;
		}

		return false;
	}

	/// <summary>
	/// Yaw in degrees from a to b: 0 along +Z, 90 along +X, range -180 to 180. Callers subtract
	/// eulerAngles.y, which runs 0 to 360, and then wrap the result.
	/// </summary>
	public static float YAngle(Vector3 a, Vector3 b)
	{
		var dir = b - a;
		return Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// While the target interactive object disallows kid IK, attention is frozen and countdown and
	/// idle time are reset. A camera-center target is dropped as soon as a destination exists. With
	/// no target and no destination, idle time builds up.
	/// </summary>
	void UpdateAttention()
	{
		if(!_attentionEnabled) return;
		// if player wants kid to interact, only kid thing should be look at whats under your reticle.
		if(_Kid.GetTargetInteractiveObject() && !_Kid.GetTargetInteractiveObject().allowKidIK)
		{
			_attentionCountdown = attentionMaxTime;
			_idleTime = 0;
			return;
		}

		if(_attentionTarget)
		{
			if(_destinationTransform && _attentionTarget == TBCameraRig.instance.GetTBCenter())
			{
				SetAttentionTarget(null);
				Kid.instance.Anim.SetCanInteractWithPlayer(false);
				PlayerHand.instance.SetWaveDetection(false);
			}
			else if(_canRotateTowardAttentionTarget)
			{
				// For example, target yaw -170 minus body yaw 350 gives -520, which wraps to -160;
				// one wrap covers the whole -540 to 180 range.
				float yAngleDif = YAngle(transform.position, _attentionTarget.position) - transform.eulerAngles.y;
				if(yAngleDif > 180f)
					yAngleDif -= 360f;
				else if(yAngleDif < -180f)
					yAngleDif += 360f;

				// The ramp fills or empties over 0.5 seconds and scales the signed gap sent to the
				// animator.
				if(Mathf.Abs(yAngleDif) > maxHeadTurn)
					_currentAngularSpeed = Mathf.Clamp01(_currentAngularSpeed + Time.deltaTime / 0.5f);
				else
					_currentAngularSpeed = Mathf.Clamp01(_currentAngularSpeed - Time.deltaTime / 0.5f);
					
				_Kid.Anim.SetAngularSpeed(_currentAngularSpeed * yAngleDif);
			}
		}
		else if(_destinationTransform)
		{
			_idleTime = 0;
		}
		// idle after having no attention target or destination
		else if(lookAtCameraIdleTime > 0f)
		{
			// if idled for a certain amount of time, snap attention target to camera
			_idleTime += Time.deltaTime;	
			// If the camera center is already in view, the switch happens at once, without waiting
			// out the idle time.
			if(_idleTime > lookAtCameraIdleTime ||
			   (TransformInView(TBCameraRig.instance.GetTBCenter()))
			  )
			{
				if(_canLookAtPlayer)
				{
					SetAttentionTarget(TBCameraRig.instance.GetTBCenter(), ignorePrevious: false);
					Kid.instance.Anim.SetCanInteractWithPlayer(true);
					PlayerHand.instance.SetWaveDetection(true);
				}
			}
		}
	}

	/// <summary>
	/// Feeds the wrapped yaw gap to the animator as angular speed each frame and zeroes it once the
	/// gap is within 2 degrees. The transform is never rotated here, so the loop ends only when the
	/// animator-driven turn closes the gap.
	/// </summary>
	public IEnumerator TurnToFaceRoot(Vector3 direction)
	{
		float yAngleDif = 0f;

		do
		{
			yAngleDif = YAngle(transform.position, transform.position + direction) - transform.eulerAngles.y;
			if(yAngleDif > 180f)
				yAngleDif -= 360f;
			else if(yAngleDif < -180f)
				yAngleDif += 360f;

			_Kid.Anim.SetAngularSpeed(yAngleDif);
			yield return null;
		}
		while(Mathf.Abs(yAngleDif) > 2f);

		_Kid.Anim.SetAngularSpeed(0);
	}

	void SetCanRotateTowardAttentionTarget(bool canRotate)
	{
		_canRotateTowardAttentionTarget = canRotate;
	}

	/// <summary>
	/// Attention runs after the base update each frame.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		UpdateAttention();
	}

	/// <summary>
	/// On a ladder only the climbing flag is set; otherwise the height from the kid to _jumpToPos
	/// picks the climb animation band.
	/// </summary>
	protected override void StartClimbAnimation()
	{
		if(IsOnLadder())
		{
			SetClimbing(true);
		}
		else
		{
			var climbEnum = GetClimbHeightBasedOnValue(_jumpToPos.y - transform.position.y);
			_Kid.Anim.Climb(climbEnum);
		}
	}

	protected override bool ShouldOrientToClimb()
	{
		var climbEnum = GetClimbHeightBasedOnValue(_jumpToPos.y - transform.position.y);
		// Low climbs (0.5 or less, such as a 0.4 step hop) skip orienting to the wall.
		return climbEnum > ClimbHeights.Low;
	}

	protected override void StartJump()
	{
		// Every jump drops the ladder and its trigger list.
		ClearCurrentLadder();

		base.StartJump();
	}

	public void CallLedgeGrabEvent()
	{
		if(OnGrabClimbLedge != null)
			OnGrabClimbLedge.Invoke(_currentClimbingObject);
	}

	protected override float SpeedMultiplier()
	{
		float delta = Vector2.Distance(transform.position.xz(), _destinationTransform.position.xz());
		// For example, 0.75 units from the destination gives 0.5, and 1.5 or more gives 1.
		return Mathf.InverseLerp(0, _maxMoveMag, delta);
	}

	public override void SetSpeed(float desiredSpeed, bool quick = false)
	{
		_desiredSpeed = desiredSpeed;

		// The base receives the unpenalised speed; only the animator gets the remapped value.
		base.SetSpeed(desiredSpeed, quick);

		// Calculate speed penalty when facing camera. This is to slightly emphasize
		// kid's physicality and to make him not seem to weightless as he walks away from the camera.
		float dot = Vector3.Dot(transform.forward, -TBCameraRig.instance.transform.forward);
		dot = Mathf.Clamp01(dot);
		// Facing straight at the camera (dot 1) caps animator speed at 0.8, dot 0.5 caps it at
		// 0.9, and sideways or away leaves 1. The current speed's 0 to 1 range is then remapped
		// onto 0 to that cap.
		float maxPenalty = Mathf.Lerp(1.0f, 0.8f, dot);

		float remappedSpeed = MathHelpers.Remap(_currentSpeed, 0f, 1f, 0f, maxPenalty);

		_Kid.Anim.SetSpeed(remappedSpeed, quick);
	}

	public void SetCanControl(bool val)
	{
		// ReticleManager is told to update the reticle type after each change.
		_canControl = val;
		ReticleManager.instance.UpdateReticleType();
	}

	public bool CanControl()
	{
		return _canControl;
	}

	protected override void OnGroundChanged()
	{
		// setting grounded true in animator for transitions only if state is different than current
		if(_wasGrounded != (IsGrounded() || _onEvenGround))
		{
			_wasGrounded = IsGrounded() || _onEvenGround;
			_Kid.Anim.SetGrounded(_wasGrounded);
		}

		// Hack to flip boolean for narrow ground balancing
		if(IsGrounded())
		{
			// Use narrow ground mask as part of determination. Kid animator esentially thinks he's standing on two boards and a gap.
			_Kid.Anim.SetBalancing(_narrowGroundMask.IncludesLayer(_currentGroundObject.layer));
		}
	}

	public float GetClimbHeightValue(ClimbHeights climbHeight)
	{
		switch(climbHeight)
		{
			case ClimbHeights.Low:
				return _lowClimbHeight;
			case ClimbHeights.Medium:
				return _mediumClimbHeight;
			case ClimbHeights.High:
				return _highClimbHeight;
			case ClimbHeights.Struggle:
				return _struggleClimbHeight;
			default:
				return 0;
		}
	}

	public ClimbHeights GetClimbHeightBasedOnValue(float height)
	{
		// Bounds are inclusive: 0.5 is Low, 0.51 is Medium, anything over 1.5 is Struggle, and
		// negative heights are Low.
		if(height <= _lowClimbHeight)
			return ClimbHeights.Low;
		if(height <= _mediumClimbHeight)
			return ClimbHeights.Medium;
		if(height <= _highClimbHeight)
			return ClimbHeights.High;
		return ClimbHeights.Struggle;
	}

	public bool IsOnLadder()
	{
		return _onLadder;
	}

	public void OnMovedByPlatform(bool onMinecart)
	{
		_Kid.Anim.StartMovingPlatformBalance(onMinecart);
	}

	public void PlatformMovementStopped()
	{
		_Kid.Anim.EndMovingPlatformBalance();
	}

	public override void DestinationReached()
	{
		base.DestinationReached();
	}

	public override void SetClimbing(bool val)
	{
		base.SetClimbing(val);

		// Starting a climb forces the plate's trigger exit and forgets the plate; attention is off
		// for the climb and comes back when it ends.
		if(val && currentPlate)
		{
			currentPlate.ForceTriggerExit(gameObject);
			currentPlate = null;
		}

		if(val) SetAttentionEnabled(false);
		else SetAttentionEnabled(true);
	}

	/// <summary>
	/// Disallowing also unparents at once, and ParentToGround does nothing until parenting is
	/// allowed again.
	/// </summary>
	public void SetCanBeParentedToGround(bool val)
	{
		_canBeParentedToGround = val;

		if(!val)
			ParentToNull();
	}

	public override void ParentToGround()
	{
		if(!_canBeParentedToGround)
			return;

		// On a ladder the kid is parented to the ladder rather than the ground.
		if(currentLadder && IsOnLadder())
			transform.parent = currentLadder.transform;
		else
			base.ParentToGround();
	}

	public void ClearParentCheck()
	{
		// setting hands as parents isnt working, revert to null
		if(ReticleManager.instance.GetSelectedInteractiveObject())
		{
			if(debugParenting)
				Debug.Log("hand is grabbing! not setting parent to null.");
			return;
		}

		ParentToNull();
	}

	public void SetCanLookAtPlayer(bool val)
	{
		_canLookAtPlayer = val;
	}

	public void SetAttentionEnabled(bool val)
	{
		_attentionEnabled = val;
	}

	void OnTriggerEnter(Collider other)
	{
		// A ladder trigger becomes the current ladder even if another was current; pressure plates
		// are checked only when the collider has no Ladder.
		Ladder ladder = other.GetComponent<Ladder>();
		if(ladder)
		{
			currentLadder = ladder;
			if(!_currentLadderTrigger.Contains(other))
				_currentLadderTrigger.Add(other);
		}
		else
		{
			PressurePlate plate = other.GetComponent<PressurePlate>();
			if(plate)
			{
				this.currentPlate = plate;
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		Ladder ladder = other.GetComponent<Ladder>();
		// Only exits from the current ladder's triggers update the list.
		if(ladder && currentLadder == ladder)
		{
			// only need to clear the current ladder once every one of its triggers has been left
			_currentLadderTrigger.Remove(other);
			if(_currentLadderTrigger.Count == 0)
				currentLadder = null;
		}
	}

	/// <summary>
	/// Clears the ladder together with every tracked trigger, so later exits find nothing left to
	/// count.
	/// </summary>
	void ClearCurrentLadder()
	{
		currentLadder = null;
		_currentLadderTrigger.Clear();
	}
}
