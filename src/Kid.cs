/*
 * Drives the kid character. It keeps the current targets (an interactive object, an item or a
 * treasure) and sends the kid's controller toward them. When the controller raises
 * OnReachedDestination, it runs the matching interaction or pickup coroutine. Pickups hold
 * movement off, play KidAnim animations and float the pickup toward the camera rig, then equip the
 * item or destroy the treasure. Kid.instance is the shared access point used by other scripts and
 * by this class's own routines, so Init must run before anything reads it. Failing fades out, puts
 * the kid back at its start pose or at the last exited camera zone trigger's entrance, then fades
 * in.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using PrineVia;

public class Kid : MonoBehaviour {
	#region Variables
	public static Kid instance;
	/// <summary>
	/// Hides Component.transform. Init fills it, and OverwriteTransformWithHips can repoint it at
	/// the hips bone. After that, every position read or write in this class uses the hips instead
	/// of the root, including distances, pickup placement and failure resets.
	/// </summary>
	public Transform transform;
	public ThoughtBubble thoughtBubblePrefab;
	public WalkieTalkie walkieTalkiePrefab;
	private BoneReferences _BoneReferences;
	private WalkieTalkie _WalkieTalkie;


	// Component caches
	private KidController __Controller;
	/// <summary>
	/// Lazily cached GetComponent lookup. Once this object is destroyed, the check on this fails
	/// and the last cached value is returned without a new lookup.
	/// </summary>
	public KidController Controller {
		get {
			if(this) {
				if(!__Controller) {
					__Controller = this.GetComponent<KidController>();
				}
			}

			return __Controller;
		}
	}
	private KidAnim __Anim;
	/// <summary>
	/// Same lazy cache as Controller, for the KidAnim on this GameObject.
	/// </summary>
	public KidAnim Anim {
		get {
			if(this) {
				if(!__Anim) {
					__Anim = this.GetComponent<KidAnim>();
				}
			}

			return __Anim;
		}
	}

	// State vars
	private float _itemInteractionDist = 0.75f;
	private KidInteractiveObject _targetInteractiveObject;
	private Item _targetItem;
	private Item _equippedItem;
	private KidTreasure _targetTreasure;
	private KidTreasure _equippedTreasure;
	private Transform _nearbyInterestPoint;
	private Transform _lastInterestPoint;

	private PrineVia.TBAudioActor _audioActor;
	private float _sqrDistanceToReticle;
	private Vector3 _directionToPlayer;
	private Vector3 _startPos = Vector3.zero;
	private Quaternion _startRot = Quaternion.identity;
	private CameraZoneTrigger _lastCameraZoneTriggerExited;
	/// <summary>
	/// True for the whole of FailRoutine.
	/// </summary>
	private bool _failing = false;
	private int _chasersCount = 0;
	private bool _backingAway = false;
	#endregion

	#region Events
	public delegate void ItemEquippedEvent(Item item);
	public static ItemEquippedEvent OnItemEquipped;
	#endregion

	#region Monobehaviour Functions
	public void CopyComponentsTo(GameObject targetGO) {
		targetGO.AddComponent(this.Anim);
		Controller.CopyComponentsTo(targetGO);
		// Ends by calling Init on the Kid that AddComponent returns, so Kid.instance and the saved
		// start pose move to the target object.
		targetGO.AddComponent(this).Init();
	}
	/// <summary>
	/// The start pose saved here is where ResetKidPosition returns the kid if no camera zone
	/// trigger has been exited yet.
	/// </summary>
	public void Init() {
		instance = this;
		transform = GetComponent<Transform>();
		_audioActor = GetComponent<PrineVia.TBAudioActor>();
		_BoneReferences = GetComponentInChildren<BoneReferences>();

		_startPos = transform.position;
		_startRot = transform.rotation;
	}
	void OnEnable() {
		// First use of Controller resolves it here, so a KidController must be on the same
		// GameObject. OnDisable removes both handlers, so a disabled kid gets no arrival or
		// late-update calls.
		Controller.OnReachedDestination += OnReachedDestination;
		UpdateManager.OnLateUpdate += OnLateUpdate;
	}
	void OnDisable() {
		Controller.OnReachedDestination -= OnReachedDestination;
		UpdateManager.OnLateUpdate -= OnLateUpdate;
	}
	#endregion

	#region Setters / Getters
	/// <summary>
	/// Clears the attention target, then navigates to the object's interaction location if it has
	/// one, else to the object itself. The second argument to SetDestinationTransform is true only
	/// for an interaction location on an object that requires no item. Passing null just forgets
	/// the target and leaves navigation untouched.
	/// </summary>
	public void SetTargetObject(KidInteractiveObject obj, float objectRadius = 0.25f) {
		_targetInteractiveObject = obj;

		if(obj != null) {
			Controller.SetAttentionTarget(null, true, true);

			if(obj.HasInteractionLocation()) {
				if(obj.itemRequirement == Item.Types.None) {
					Controller.SetDestinationTransform(obj.interactionLocation, true, objectRadius);
				}
				else {
					Controller.SetDestinationTransform(obj.interactionLocation, false, objectRadius);
				}
			}
			else {
				Controller.SetDestinationTransform(obj.transform, false, objectRadius);
			}

			Controller.ResetStuckCountdown();
		}
	}
	public void CancelTargetInteractiveObject() {
		// Makes the old target selectable again before it is dropped.
		if(_targetInteractiveObject) {
			_targetInteractiveObject.SetCanBeSelected(true);
		}

		_targetInteractiveObject = null;
	}
	public KidInteractiveObject GetTargetInteractiveObject() {
		return _targetInteractiveObject;
	}
	public bool HasTargetObject() {
		return _targetInteractiveObject != null;
	}
	/// <summary>
	/// Precondition: a target object must be set, because its itemRequirement is read on both
	/// branches. An object requiring None accepts an empty hand or any item.
	/// </summary>
	public bool HasCorrectItemForTargetObject() {
		if(HasEquippedItem()) {
			return _targetInteractiveObject.itemRequirement == _equippedItem.type || _targetInteractiveObject.itemRequirement == Item.Types.None;
		}
		else {
			return _targetInteractiveObject.itemRequirement == Item.Types.None;
		}
	}
	public delegate void ProgressEvent();
	public static ProgressEvent OnFail;
	public void Fail() {
		// Calls made while a failure is already running are dropped.
		if(_failing)
			return;

		StartCoroutine(FailRoutine());
	}
	/// <summary>
	/// Timeline: input off and destination cleared, 1 s pause, 0.5 s fade out, reset and OnFail
	/// while the screen is dark, 0.25 s pause, 1 s fade in, then input back. That is at least 2.75
	/// s in all.
	/// </summary>
	IEnumerator FailRoutine() {
		_failing = true;
		PlayerInput.instance.SetHasControl(false);
		Kid.instance.Controller.SetDestinationTransform(null, false, 0.2f);
		yield return new WaitForSeconds(1);
		TBFade.FadeOut(0.5f, null, true, Ease.Linear);
		while(TBFade.IsFading()) {
			yield return null;
		}
		ResetKidPosition();
		// Zero chasers also returns the emotion to default.
		SetChaserCount(0);
		if(OnFail != null) {
			OnFail();
		}
		yield return new WaitForSeconds(0.25f);
		TBFade.FadeIn(1, true, Ease.Linear);
		while(TBFade.IsFading()) {
			yield return null;
		}
		PlayerInput.instance.SetHasControl(true);
		_failing = false;
	}
	private void ResetKidPosition() {
		// With no exited trigger, the kid goes to the Init pose and the camera uses the current
		// zone. Otherwise both use the entrance point of the last trigger exited.
		if(_lastCameraZoneTriggerExited == null) {
			transform.position = _startPos;
			transform.rotation = _startRot;
			CameraZone zone = CameraZoneManager.instance.GetCurrentZone();
			ThirdPersonFollowCamera.instance.SetCameraPositionsRelativeToOrientation(zone.height, zone.distance, transform.position);
		}
		else {
			transform.position = _lastCameraZoneTriggerExited.entrancePoint.position;
			transform.rotation = _lastCameraZoneTriggerExited.entrancePoint.rotation;
			CameraZone zone = _lastCameraZoneTriggerExited.GetCameraZone();
			ThirdPersonFollowCamera.instance.SetCameraPositionsRelativeToOrientation(zone.height, zone.distance, _lastCameraZoneTriggerExited.entrancePoint.position);
		}
	}
	public IEnumerator BackAway() {
		// A second call while one is running finishes after one frame instead of starting another
		// animation, so a caller yielding on it does not wait for the first.
		if(_backingAway) {
			yield return null;
		}
		else {
			_backingAway = true;
			yield return StartCoroutine(Anim.BackAway());
			_backingAway = false;
		}
	}
	public void EquipItem(Item item) {
		// Null, or the item already equipped, is a no-op and raises no event. Only a torch
		// triggers an equip animation. Listeners are told after the item is active and flagged
		// equipped.
		if(item == null)
			return;

		if(_equippedItem == item)
			return;

		_equippedItem = item;
		_equippedItem.gameObject.SetActive(true);
		_equippedItem.SetEquipped(true);

		switch(item.type) {
			case Item.Types.Torch:
				Anim.RaiseTorch();
				break;
		}

		if(OnItemEquipped != null) {
			OnItemEquipped(item);
		}
	}
	public void UnequipCurrentItem() {
		if(HasEquippedItem()) {
			// Only flags the item and forgets it; its GameObject stays active and parented where
			// it was.
			_equippedItem.SetEquipped(false);
			_equippedItem = null;
		}
	}
	public void AddChaser() {
		SetChaserCount(_chasersCount + 1);
	}
	public void RemoveChaser() {
		SetChaserCount(_chasersCount - 1);
	}
	/// <summary>
	/// Any count of zero or below returns to the default emotion over 1 s, and any positive count
	/// sets Scared. Example: two AddChaser calls then one RemoveChaser leave 1, still Scared. One
	/// more RemoveChaser gives 0, which returns to default.
	/// </summary>
	private void SetChaserCount(int count) {
		_chasersCount = count;

		if(count <= 0) {
			KidEmotionController.ReturnToDefaultEmotion(1f);
		}
		else if(_chasersCount > 0) {
			KidEmotionController.SetEmotion(KidEmotionController.Emotions.Scared, -1f);
		}
	}
	private void InitWalkieTalkie() {
		_WalkieTalkie = Instantiate(walkieTalkiePrefab);
		_WalkieTalkie.transform.SetParent(GetHand(false), true);
		_WalkieTalkie.transform.localEulerAngles = Vector3.right * 90f;
		_WalkieTalkie.transform.localPosition = new Vector3(0.1322f, -0.0419f, 0.0678f);
		ToggleWalkieTalkieVisibility(false);
	}
	public void ToggleWalkieTalkieVisibility(bool on) {
		_WalkieTalkie.ToggleVisibility(on);
	}
	public Item GetEquippedItem() {
		return _equippedItem;
	}
	public bool HasEquippedItem() {
		return _equippedItem != null;
	}
	public void SetTargetItem(Item item) {
		// Example: an item 0.6 away is picked up at once. One 2.0 away makes the kid walk until
		// within 0.95, and then OnReachedDestination starts the pickup. Null only clears the
		// target.
		_targetItem = item;

		if(item != null) {
			float distToItem = Vector3.Distance(transform.position, item.transform.position);
			if(distToItem <= _itemInteractionDist) {
				Debug.Log("Kid is already within range of the item");
				StartCoroutine(PickUpItem(_targetItem));
			}
			else {
				Debug.Log("Kid needs to pathfind to get close enough to the item.");

				Kid.instance.Controller.SetDestinationTransform(item.transform, false, _itemInteractionDist + 0.2f);
			}
		}
	}
	public Item GetTargetItem() {
		return _targetItem;
	}
	public bool HasTargetItem() {
		return _targetItem != null;
	}
	public void SetTargetTreasure(KidTreasure treasure) {
		_targetTreasure = treasure;

		if(treasure != null) {
			float distToTreasure = Vector3.Distance(transform.position, treasure.transform.position);
			// Within 0.75 m the pickup starts now; otherwise OnReachedDestination starts it, as for
			// items.
			if(distToTreasure <= _itemInteractionDist) {
				Debug.Log("Kid is already within range of the treasure");
				StartCoroutine(PickUpTreasure(treasure));
			}
			else {
				Debug.Log("Kid needs to pathfind to get close enough to the treasure.");

				Kid.instance.Controller.SetDestinationTransform(treasure.transform, false, _itemInteractionDist + 0.2f);
			}
		}
	}
	public KidTreasure GetTargetTreasure() {
		return _targetTreasure;
	}
	public bool HasTargetTreasure() {
		return _targetTreasure != null;
	}
	public Transform GetNearbyInterestPoint() {
		return _nearbyInterestPoint;
	}
	public bool HasNearbyInterestPoint() {
		return _nearbyInterestPoint != null;
	}
	#endregion

	#region Kid Behaviors
	// Handling items
	IEnumerator PickUpItem(Item item) {
		// Movement stays off until after the stash animation. Facing and equipping read
		// GetTargetItem(), not the parameter, so the target must not change while this runs. The
		// final SetTargetItem(null) clears it.
		SetCanMove(false);

		yield return StartCoroutine(instance.Controller.TurnToFace(Vector3.ProjectOnPlane(GetTargetItem().transform.position - transform.position, Vector3.up)));
		yield return StartCoroutine(Anim.PickUpItem());
		StartCoroutine(instance.Controller.TurnToFace(Vector3.ProjectOnPlane(TBCameraRig.instance.transform.position - transform.position, Vector3.up)));

		Tween scaleDown = item.transform.DOScale(Vector3.zero, 0.25f);
		yield return scaleDown.WaitForCompletion();

		item.DisplayTowardCamera();
		// One tenth of the offset from the kid to a point 2 above the camera rig centre. Example:
		// centre 5 ahead at kid height gives (0, 0.2, 0.5), so the item sits at (0, 2.2, 0.5) from
		// the kid.
		_directionToPlayer = (TBCameraRig.instance.GetTBCenter().position - transform.position + Vector3.up * 2) * 0.1f;
		item.transform.position = transform.position + Vector3.up * 2 + _directionToPlayer;
		// Endless 2 s yoyo bob of 0.25. The DOKill below stops it before the item is parented to
		// the kid.
		item.transform.DOMove(item.transform.position + Vector3.up * 0.25f, 2).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
		item.Scale(true, 0.5f);

		DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform("itm_present_sparkle", item.transform);
		Transform particles = PoolBoss.SpawnOutsidePool("VFX-Item-Collect-Sparkle", item.transform.position, Quaternion.identity);
		particles.LookAt(TBCameraRig.instance.GetTBCenter());
		particles.FaceCamera();
		// Moves the sparkle 0.2 back along the direction it now faces.
		particles.position -= particles.forward * 0.2f;
		particles.DOMove(particles.position + Vector3.up * 0.25f, 2).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);

		yield return new WaitForSeconds(2);

		scaleDown = item.Scale(false, 0.5f, -1);
		yield return StartCoroutine(Anim.StashItem());
		particles.DOKill();
		SetCanMove(true);

		// Equip item
		item.transform.DOKill();
		item.transform.SetParent(transform);
		EquipItem(GetTargetItem());
		SetTargetItem(null);
	}
	IEnumerator PickUpTreasure(KidTreasure treasure) {
		// Same sequence as PickUpItem. The differences: attention is held on the camera rig centre
		// during the 2 s display, and the treasure is destroyed instead of equipped.
		SetCanMove(false);

		yield return StartCoroutine(instance.Controller.TurnToFace(Vector3.ProjectOnPlane(GetTargetTreasure().transform.position - transform.position, Vector3.up)));
		yield return StartCoroutine(Anim.PickUpItem());
		StartCoroutine(instance.Controller.TurnToFace(Vector3.ProjectOnPlane(TBCameraRig.instance.transform.position - transform.position, Vector3.up)));

		Tween scaleDown = treasure.transform.DOScale(Vector3.zero, 0.25f);
		yield return scaleDown.WaitForCompletion();

		treasure.DisplayTowardCamera();
		_directionToPlayer = (TBCameraRig.instance.GetTBCenter().position - transform.position + Vector3.up * 2) * 0.1f;
		treasure.transform.position = transform.position + Vector3.up * 2 + _directionToPlayer;
		treasure.transform.DOMove(treasure.transform.position + Vector3.up * 0.25f, 2).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
		treasure.Scale(true, 0.5f);

		DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform("itm_present_sparkle", treasure.transform);
		Transform particles = PoolBoss.SpawnOutsidePool("VFX-Item-Collect-Sparkle", treasure.transform.position, Quaternion.identity);
		particles.LookAt(TBCameraRig.instance.GetTBCenter());
		particles.FaceCamera();
		particles.position -= particles.forward * 0.2f;
		particles.DOMove(particles.position + Vector3.up * 0.25f, 2).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);

		Controller.SetAttentionTarget(TBCameraRig.instance.GetTBCenter());

		yield return new WaitForSeconds(2);

		Controller.SetAttentionTarget(null);
		scaleDown = treasure.Scale(false, 0.5f, -1);
		yield return StartCoroutine(Anim.StashItem());
		particles.DOKill();
		SetCanMove(true);

		// Collect treasure and spawn a notification to announce it
		treasure.transform.DOKill();
		Destroy(treasure.gameObject);
		SetTargetTreasure(null);

		// The notification is shown only if such an object exists in the scene.
		if(FindObjectOfType<TreasureNotification>() != null) {
			FindObjectOfType<TreasureNotification>().ShowNotification();
		}
	}
	public void PlayReactionTowardsTarget(Transform target, KidReaction reaction, bool stopMovement) {
		if(target != null) {
			StartCoroutine(PlayReactionTowardsTargetRoutine(target, reaction, stopMovement));
		}
	}
	IEnumerator PlayReactionTowardsTargetRoutine(Transform target, KidReaction reaction, bool stopMovement) {
		// Movement is off for a single frame. The turn runs on in its own coroutine and is not
		// waited for.
		if(stopMovement) {
			SetCanMove(false);
		}

		StartCoroutine(instance.Controller.TurnToFace(Vector3.ProjectOnPlane(target.position - transform.position, Vector3.up)));
		yield return null;

		if(stopMovement) {
			SetCanMove(true);
		}
	}
	// Handling ThoughtBubbles
	public IEnumerator TakeOutEquippedItem() {
		// Requires an equipped item.
		StartCoroutine(instance.Controller.TurnToFace(Vector3.ProjectOnPlane(TBCameraRig.instance.GetTBCenter().position - transform.position, Vector3.up)));
		_equippedItem.SetRenderQueue(RenderQueue.Overlay, 500);
		ThoughtBubble.instance.transform.position = transform.position + Vector3.up * 1.83f;
		var bubbleSequence = ThoughtBubble.instance.Show();
		Anim.ThinkAboutWhatItemToUse();
		yield return bubbleSequence.WaitForCompletion();

		_equippedItem.transform.SetParent(null);
		_equippedItem.DisplayTowardCamera();
		yield return StartCoroutine(Anim.TakeOutEquippedItem());
		// Two full turns about world up over 1 s. The waits below are each a quarter of that, 0.25
		// s. The item shrinks to zero in the second quarter, becomes imaginary at the half mark,
		// and pops back to full size over 0.35 s.
		var tween = _equippedItem.transform.DORotate(Vector3.up * 360 * 2, 1, RotateMode.WorldAxisAdd).SetEase(Ease.InOutQuad);
		DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform("itm_transformation", _equippedItem.transform);
		yield return new WaitForSeconds(tween.Duration() * 0.25f);
		_equippedItem.transform.DOScale(0, tween.Duration() * 0.25f);
		ThoughtBubble.instance.PlayFlashParticles();
		yield return new WaitForSeconds(tween.Duration() * 0.25f);
		_equippedItem.SetImaginary(true);
		_equippedItem.transform.DOScale(1f, 0.35f).SetEase(Ease.OutBack);
	}
	public void SetKidWaitingForPlayerToUseItem(bool val) {
		Anim.SetPlayerUsingItem(val);
	}
	public void SetCanMove(bool val) {
		Controller.SetCanMove(val);
	}
	public void SetCanControl(bool val) {
		Controller.SetCanControl(val);
	}
	// Interactions
	public IEnumerator Interact(KidInteractiveObject.Animations animationIndex) {
		yield return StartCoroutine(Anim.Interact(animationIndex));
	}
	/// <summary>
	/// Refreshed every late update by OnLateUpdate. It is squared, so compare it against squared
	/// distances.
	/// </summary>
	public float GetSqrDistanceToReticle() {
		return _sqrDistanceToReticle;
	}
	#endregion

	#region Boneref Behaviors
	public Transform GetHand(bool left) {
		if(left) {
			return _BoneReferences.leftHand;
		}
		else {
			return _BoneReferences.rightHand;
		}
	}
	#endregion
	#region State Handling Behaviors
	public void SetLastCameraZoneTriggerExited(CameraZoneTrigger trigger) {
		_lastCameraZoneTriggerExited = trigger;
	}
	#endregion
	#region Utility
	public void OverwriteTransformWithHips() {
		transform = _BoneReferences.hips;
	}
	public void SpawnObjectInHand(string objectName, bool rightHand, Vector3 localPosition, Vector3 localRotation) {
		// Spawned from the pool under the chosen hand bone, then placed by local pose, so both
		// vectors are relative to that hand.
		Transform spawned = PoolBoss.Spawn(objectName, Vector3.zero, Quaternion.identity, rightHand ? _BoneReferences.rightHand : _BoneReferences.leftHand);
		spawned.localPosition = localPosition;
		spawned.localEulerAngles = localRotation;
	}
	#endregion

	#region Delegate Event Handling
	/// <summary>
	/// An interactive object wins over an item, and an item over a treasure. With an interaction
	/// location the kid snaps to its exact pose before interacting.
	/// </summary>
	private void OnReachedDestination() {
		if(HasTargetObject()) {
			if(_targetInteractiveObject.HasInteractionLocation()) {
				transform.position = _targetInteractiveObject.interactionLocation.position;
				transform.rotation = _targetInteractiveObject.interactionLocation.rotation;
			}
			_targetInteractiveObject.KidInteract();
		}

		else if(HasTargetItem()) {
			StartCoroutine(PickUpItem(_targetItem));
		}

		else if(HasTargetTreasure()) {
			StartCoroutine(PickUpTreasure(_targetTreasure));
		}
	}
	private void OnLateUpdate() {
		// Reads the transform field, so after OverwriteTransformWithHips the distance is measured
		// from the hips.
		_sqrDistanceToReticle = (ReticleKidNavArrow.instance.transform.position - this.transform.position).sqrMagnitude;
	}
	#endregion
}
