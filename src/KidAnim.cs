/*
 * Drives the kid's Animator by setting parameters looked up through KidAnimHashIDs, so gameplay
 * code calls named methods instead of touching the animator directly. A few methods are coroutines
 * that fire a trigger and then wait a fixed time, so a caller can yield on them until the
 * animation is about done. State kept here includes the last requested movement speed, a short
 * lock on sudden stops, the time the kid left the ground (which picks a heavy or light landing),
 * and a flag that blocks new emotion blends while one runs. While the component is enabled it
 * listens for the player's wave and answers it only when interaction has been allowed.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class KidAnim : Anim {
	[HideInInspector]
	public int[] interactionVariants;

	/// <summary>
	/// When -1 or not below the variant count of the chosen index, Interact picks a random variant.
	/// </summary>
	public int forceVariant = -1;

	/// <summary>
	/// Airtime in real seconds above which a landing counts as hard.
	/// </summary>
	private float _hardFallTimeLimit = 0.3f;

	private float _horizontalMovementSpeed;

	private float _lastGroundedTime;

	private bool _transitioningEmotions;

	private float _legLayerWeight;

	private bool _canStopAtLedge = true;

	private bool _canInteractWithPlayer;

	private PrineVia.TBAudioActor __audioActor;
	/// <summary>
	/// Looked up lazily and fetched again whenever Unity reports the cached component as missing or
	/// destroyed.
	/// </summary>
	private PrineVia.TBAudioActor _audioActor {
		get {
			if (!__audioActor) {
				__audioActor = GetComponent<PrineVia.TBAudioActor>();
			}
			return __audioActor;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Subscribed on enable and removed on disable, so a disabled kid never reacts to a wave.
		PlayerHand.OnWave += OnWave;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		PlayerHand.OnWave -= OnWave;
	}

	public void InteractWithPlayer()
	{
		_animator.SetTrigger(KidAnimHashIDs.interactWithPlayerTrigger);
	}

	public void ClearPlayerWaveTrigger()
	{
		_animator.ResetTrigger(KidAnimHashIDs.interactWithPlayerTrigger);
	}

	public void SetCanInteractWithPlayer(bool val)
	{
		// The field gates OnWave, while the animator bool is read by the animator's own
		// transitions.
		_canInteractWithPlayer = val;
		_animator.SetBool(KidAnimHashIDs.canInteractWithPlayerBool, val);
	}

	public void PlayReaction(int index = 0, bool mirrorAnim = false)
	{
		// Mirror and index are set before the trigger so the transition it starts reads the new
		// values.
		_animator.SetBool(KidAnimHashIDs.reactionMirrorBool, mirrorAnim);
		_animator.SetInteger(KidAnimHashIDs.reactionIndexInt, index);
		_animator.SetTrigger(KidAnimHashIDs.reactionTrigger);
	}

	public void PlayDogInteraction(int index)
	{
		// The direction to the dog is flattened onto the horizontal plane so the kid only turns
		// around the vertical axis.
		StartCoroutine(Kid.instance.Controller.TurnToFaceRoot(Vector3.ProjectOnPlane(Dog.instance.transform.position - Kid.instance.transform.position, Vector3.up)));
		Kid.instance.Controller.SetAttentionTarget(Dog.instance.transform, true, true);
		Dog.instance.PlayKidInteraction(index);
		// Dog interactions 1 to 4 map to reaction indices 3 to 6. Any other index leaves the
		// previous reaction index set, and the trigger still fires.
		switch (index) {
			case 1:
				_animator.SetInteger(KidAnimHashIDs.reactionIndexInt, 3);
				break;
			case 2:
				_animator.SetInteger(KidAnimHashIDs.reactionIndexInt, 4);
				break;
			case 3:
				_animator.SetInteger(KidAnimHashIDs.reactionIndexInt, 5);
				break;
			case 4:
				_animator.SetInteger(KidAnimHashIDs.reactionIndexInt, 6);
				break;
		}
		_animator.SetTrigger(KidAnimHashIDs.reactionTrigger);
	}

	public void SetAwed(bool b)
	{
		_animator.SetBool(KidAnimHashIDs.aweBool, b);
		// Only switching awe on fires the trigger; switching it off just clears the bool.
		if (b)
		{
			_animator.SetTrigger(KidAnimHashIDs.aweTrigger);
		}
	}

	public bool IsAwed()
	{
		return _animator.GetBool(KidAnimHashIDs.aweBool);
	}

	public void SetSpeed(float speed, bool quick = false)
	{
		_horizontalMovementSpeed = speed;
		// Any forward speed ends awe, so a moving kid never stays in the awed pose.
		if (speed > 0f)
		{
			SetAwed(false);
		}
		float currentSpeed = _animator.GetFloat(KidAnimHashIDs.hMovementSpeedFloat);
		// An unchanged speed is written exactly and returns early, which skips the sudden-stop
		// logic.
		if (Mathf.Approximately(currentSpeed, speed))
		{
			_animator.SetFloat(KidAnimHashIDs.hMovementSpeedFloat, speed);
			return;
		}
		// A quick change fires a sudden stop at most once per 0.2 seconds, because _canStopAtLedge
		// is cleared here and restored by the Invoke. The stop size is 0 when the current speed is
		// below 0.999 and 1 otherwise; for example, a quick stop from 1.0 to 0 plays size 1.
		if (quick && _canStopAtLedge)
		{
			_canStopAtLedge = false;
			Invoke("SetCanStopAtLedgeTrue", 0.2f);
			_animator.SetInteger(KidAnimHashIDs.suddenStopSizeInt, (currentSpeed < 0.999f) ? 0 : 1);
			_animator.SetTrigger(KidAnimHashIDs.suddenStopTrigger);
		}
		// Speeding up and quick changes apply at once. Slowing down is damped with a 0.1 second
		// damp time, which only moves toward the target each time it is called, so it needs
		// calling every frame; for example, going from 0.8 to 0.2 is spread over several frames.
		if (speed >= currentSpeed || quick)
		{
			_animator.SetFloat(KidAnimHashIDs.hMovementSpeedFloat, speed);
		}
		else
		{
			_animator.SetFloat(KidAnimHashIDs.hMovementSpeedFloat, speed, 0.1f, Time.deltaTime);
		}
	}

	public void SetLadderSpeed(float speed)
	{
		_animator.SetFloat(KidAnimHashIDs.ladderSpeedFloat, speed);
	}

	public void SetOnLadder(bool onLadder, bool top = false)
	{
		_animator.SetBool(KidAnimHashIDs.onLadderBool, onLadder);
		if (onLadder)
		{
			_animator.SetBool(KidAnimHashIDs.ladderTopBool, top);
			_animator.SetTrigger(KidAnimHashIDs.ladderTrigger);
		}
		// Clears any queued sudden stop so it cannot fire after getting on or off a ladder.
		_animator.ResetTrigger(KidAnimHashIDs.suddenStopTrigger);
	}

	private void SetCanStopAtLedgeTrue()
	{
		_canStopAtLedge = true;
	}

	public float GetSpeed()
	{
		return _horizontalMovementSpeed;
	}

	public void Climb(ClimbHeights climbHeight)
	{
		_animator.SetInteger(KidAnimHashIDs.climbHeightInt, (int)climbHeight);
		_animator.SetTrigger(KidAnimHashIDs.climbTrigger);
	}

	public void Nudge()
	{
		_animator.SetTrigger(KidAnimHashIDs.nudgeTrigger);
	}

	public void SetNudgeProgress(float progress)
	{
		AnimatorStateInfo currentAnimatorStateInfo = _animator.GetCurrentAnimatorStateInfo(0);
		// Only while layer 0 is in the climb-struggle state does this jump that state to
		// normalized time progress; for example, 0.5 shows its midpoint. In any other state the
		// call does nothing.
		if (currentAnimatorStateInfo.shortNameHash == KidAnimHashIDs.ClimbStruggleState)
		{
			_animator.Play(currentAnimatorStateInfo.fullPathHash, 0, progress);
		}
	}

	public IEnumerator BackAway()
	{
		// Control is taken away and the destination cleared for the 2 second back-away, then
		// handed back.
		Kid.instance.Controller.SetCanControl(false);
		Kid.instance.Controller.SetDestinationTransform(null, false, 0.2f);
		_animator.SetTrigger(KidAnimHashIDs.backAwayTrigger);
		_audioActor.PlayClip("k_startled", false, false, 1f, 1f);
		yield return new WaitForSeconds(2f);
		Kid.instance.Controller.SetCanControl(true);
	}

	public void SetAngularSpeed(float angularSpeed)
	{
		_animator.SetFloat(KidAnimHashIDs.angularSpeedFloat, angularSpeed);
	}

	public void BlendLegLayerWeight(float targetWeight)
	{
		// The tween id lets a new blend kill the running one, so two blends never fight over the
		// leg layer.
		DOTween.Kill("LegLayer");
		// The tween heads to targetWeight over 0.25 seconds from the current weight.
		DOVirtual.Float(_legLayerWeight, targetWeight, 0.25f, SetLegLayerWeight).SetId("LegLayer");
	}

	public void SetLegLayerWeight(float weight)
	{
		_animator.SetLayerWeight((int)animationLayers.animLegLayer, weight);
		// Storing the weight lets the next BlendLegLayerWeight start from the weight actually
		// applied, even when a blend is cut short.
		_legLayerWeight = weight;
	}

	public void SetBalancing(bool val)
	{
		_animator.SetBool(KidAnimHashIDs.balancingBool, val);
	}

	public float GetHorizontalMovementSpeed()
	{
		return _horizontalMovementSpeed;
	}

	public void SetGrounded(bool grounded)
	{
		_animator.SetBool(KidAnimHashIDs.groundedBool, grounded);
		// Leaving the ground fires the drop trigger and records the real time since startup, which
		// ignores time scale.
		if (!grounded)
		{
			_animator.SetTrigger(KidAnimHashIDs.dropTrigger);
			_lastGroundedTime = Time.realtimeSinceStartup;
			return;
		}
		// For example, leaving the ground at 10.0 and landing at 10.5 gives 0.5 seconds, which is
		// more than 0.3, so the heavy landing plays. If the kid lands with no earlier ungrounded
		// call, _lastGroundedTime is still 0 and the landing also counts as heavy.
		if (Time.realtimeSinceStartup - _lastGroundedTime > _hardFallTimeLimit)
		{
			_audioActor.PlayClip("k_land_high", false, false, 1f, 1f);
			// Ground tags other than the three listed get only the voice clip, with no surface
			// sound and no effect.
			switch (Kid.instance.Controller.GetCurrentGroundObject().tag)
			{
				case "SurfaceGrass":
					DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform("pc_foley_fs_jumpLandBig_grass", transform);
					PoolBoss.SpawnInPool("Kid-Landing-Big-Grass-VFX", transform.position, Quaternion.identity);
					break;
				case "SurfaceWood":
					DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform("pc_foley_fs_jumpLandBig_wood", transform);
					PoolBoss.SpawnInPool("Kid-Landing-Big-Wood-VFX", transform.position, Quaternion.identity);
					break;
				case "SurfaceRock":
					DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform("pc_foley_fs_jumpLandBig_stone", transform);
					PoolBoss.SpawnInPool("Kid-Landing-Big-Stone-VFX", transform.position, Quaternion.identity);
					break;
			}
		}
		else
		{
			_audioActor.PlayClip("k_land_low", false, false, 1f, 1f);
			switch (Kid.instance.Controller.GetCurrentGroundObject().tag)
			{
				case "SurfaceGrass":
					DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform("pc_foley_fs_jumpLand_grass", transform);
					PoolBoss.SpawnInPool("Kid-Landing-Small-Grass-VFX", transform.position, Quaternion.identity);
					break;
				case "SurfaceWood":
					DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform("pc_foley_fs_jumpLand_wood", transform);
					PoolBoss.SpawnInPool("Kid-Landing-Small-Wood-VFX", transform.position, Quaternion.identity);
					break;
				case "SurfaceRock":
					DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform("pc_foley_fs_jumpLand_stone", transform);
					PoolBoss.SpawnInPool("Kid-Landing-Small-Stone-VFX", transform.position, Quaternion.identity);
					break;
			}
		}
	}

	public IEnumerator Interact(KidInteractiveObject.Animations animationIndex)
	{
		int index = (int)animationIndex;
		// Random.Range with ints excludes the upper bound, so a count of 3 gives variant 0, 1 or
		// 2.
		int variant = Random.Range(0, interactionVariants[index]);
		// A forced variant applies only within this index's variant count.
		if (forceVariant > -1 && forceVariant < interactionVariants[index])
		{
			variant = forceVariant;
		}
		SetInteractionIndexInt(index);
		_animator.SetInteger(KidAnimHashIDs.interactionVariantInt, variant);
		_animator.SetTrigger(KidAnimHashIDs.interactionTrigger);
		// Lever and wheel objects are told the direction and the chosen variant so their own
		// animation matches the kid's.
		switch (animationIndex)
		{
			case KidInteractiveObject.Animations.UseLever:
			case KidInteractiveObject.Animations.UseWheel:
				Kid.instance.GetTargetInteractiveObject().ReadyInteractionAnimation(true, variant);
				break;
			case KidInteractiveObject.Animations.UseLeverReverse:
			case KidInteractiveObject.Animations.UseWheelReverse:
				Kid.instance.GetTargetInteractiveObject().ReadyInteractionAnimation(false, variant);
				break;
		}
		// Reverse lever and reverse wheel have no case in GetAnimationDuration and get 0, so this
		// wait ends almost at once for them.
		yield return new WaitForSeconds(GetAnimationDuration(animationIndex));
	}

	public void ResumeInteractiveObjectAnimation()
	{
		if (Kid.instance.GetTargetInteractiveObject())
		{
			Kid.instance.GetTargetInteractiveObject().ResumeInteractionAnimation();
		}
	}

	public void SetInteractionIndexInt(int index)
	{
		_animator.SetInteger(KidAnimHashIDs.interactionIndexInt, index);
	}

	public void RaiseTorch()
	{
		// Both torch tweens start from a fixed end of the range rather than from the current layer
		// weight, and run for 1 second with an OutQuad ease.
		DOVirtual.Float(0f, 1f, 1f, UpdateTorchArm).SetEase(Ease.OutQuad);
	}

	public void LowerTorch()
	{
		DOVirtual.Float(1f, 0f, 1f, UpdateTorchArm).SetEase(Ease.OutQuad);
	}

	private void UpdateTorchArm(float blendWeight)
	{
		_animator.SetLayerWeight(KidAnimHashIDs.RightArmLayer, blendWeight);
	}

	public bool SetEmotion(KidEmotionController.Emotions emotion, float blendTime = -1f)
	{
		// While a timed blend runs, the request is refused and false is returned, so the caller
		// can find out it did not apply.
		if (_transitioningEmotions)
		{
			Debug.LogWarning("Currently transitioning emotions. Cannot assign emotion " + emotion + " at this time.");
			return false;
		}
		KidEmotionController.Emotions currentEmotion = KidEmotionController.GetCurrentEmotion();
		// A blendTime of 0 or less, including the default -1, swaps the layers at once. Each
		// emotion's enum value is used directly as its layer index.
		if (blendTime <= 0f)
		{
			_animator.SetLayerWeight((int)currentEmotion, 0f);
			_animator.SetLayerWeight((int)emotion, 1f);
		}
		else
		{
			StartCoroutine(UpdateLayerWeight(currentEmotion, emotion, blendTime));
		}
		return true;
	}

	private IEnumerator UpdateLayerWeight(KidEmotionController.Emotions startEmotion, KidEmotionController.Emotions endEmotion, float duration)
	{
		_transitioningEmotions = true;
		float startTime = Time.time;
		float endTime = startTime + duration;
		float lerpVal = 0f;
		while (Time.time < endTime)
		{
			// Linear crossfade; for example, with a duration of 0.5, a time 0.25 seconds in gives
			// 0.5 to both layers.
			lerpVal = Mathf.InverseLerp(startTime, endTime, Time.time);
			_animator.SetLayerWeight((int)startEmotion, Mathf.Lerp(1f, 0f, lerpVal));
			_animator.SetLayerWeight((int)endEmotion, Mathf.Lerp(0f, 1f, lerpVal));
			yield return null;
		}
		// The loop stops before it reaches exactly endTime, so the weights are set to 0 and 1
		// here.
		_animator.SetLayerWeight((int)startEmotion, 0f);
		_animator.SetLayerWeight((int)endEmotion, 1f);
		_transitioningEmotions = false;
	}

	public void Shrug()
	{
		_animator.SetTrigger(KidAnimHashIDs.shrugTrigger);
	}

	public void StartMovingPlatformBalance(bool onMinecart)
	{
		_animator.SetBool(KidAnimHashIDs.onMinecartBool, onMinecart);
		_animator.SetBool(KidAnimHashIDs.movingPlatformBool, true);
		_animator.SetTrigger(KidAnimHashIDs.movingPlatformTrigger);
	}

	public void EndMovingPlatformBalance()
	{
		_animator.SetBool(KidAnimHashIDs.movingPlatformBool, false);
	}

	public IEnumerator PickUpItem()
	{
		_animator.SetTrigger(KidAnimHashIDs.pickUpItemTrigger);
		yield return new WaitForSeconds(1.2f);
	}

	public IEnumerator StashItem()
	{
		_animator.SetTrigger(KidAnimHashIDs.stashItemTrigger);
		yield return new WaitForSeconds(1f);
	}

	public void ThinkAboutWhatItemToUse()
	{
		_animator.SetTrigger(KidAnimHashIDs.thinkAboutItemTrigger);
		_audioActor.PlayClip("k_puzzled", false, false, 1f, 1f);
	}

	public IEnumerator TakeOutEquippedItem()
	{
		SetPlayerUsingItem(true);
		_animator.SetTrigger(KidAnimHashIDs.takeOutItemTrigger);
		yield return new WaitForSeconds(2.75f);
	}

	public void SetPlayerUsingItem(bool usingItem)
	{
		_animator.SetBool(KidAnimHashIDs.playerUsingItemBool, usingItem);
	}

	public void PlayerMovedToItemUsePosition()
	{
		_animator.SetTrigger(KidAnimHashIDs.playerMovedToItemUsePositionTrigger);
	}

	public void PlayerUseImaginaryItem(ImaginaryItem.Type itemType)
	{
		_animator.SetInteger(KidAnimHashIDs.playerUseItemTypeInt, (int)itemType);
		_animator.SetTrigger(KidAnimHashIDs.playerUseItemTrigger);
	}

	public void SetPlayerImaginaryItem(ImaginaryItem.Type itemType)
	{
		_animator.SetInteger(KidAnimHashIDs.playerUseItemTypeInt, (int)itemType);
	}

	public void PlayItemReaction(int reactionInt)
	{
		_animator.SetInteger(KidAnimHashIDs.kidItemReactionInt, reactionInt);
		_animator.SetTrigger(KidAnimHashIDs.thinkAboutItemTrigger);
	}

	public IEnumerator WaitForStateChanges(int states = 1)
	{
		// Each pass records the layer-0 state and waits frame by frame until a different state is
		// current; with states set to 0 the coroutine ends at once.
		for (int i = 0; i < states; i++)
		{
			int stateHash = _animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
			while (_animator.GetCurrentAnimatorStateInfo(0).fullPathHash == stateHash)
			{
				yield return null;
			}
		}
	}

	public float GetAnimationDuration(KidInteractiveObject.Animations animationIndex)
	{
		// These are fixed lengths in seconds that Interact waits for. None and any value without a
		// case return 0.
		switch (animationIndex)
		{
			case KidInteractiveObject.Animations.None:
				return 0f;
			case KidInteractiveObject.Animations.CrankVertical:
			case KidInteractiveObject.Animations.CrankHorizontal:
				return 2.5f;
			case KidInteractiveObject.Animations.PickUpAndStash:
				return 4.5f;
			case KidInteractiveObject.Animations.PickUpAndHold:
				return 3.7f;
			case KidInteractiveObject.Animations.LightTorch:
				return 2.46f;
			case KidInteractiveObject.Animations.UseLever:
				return 1.833f;
			case KidInteractiveObject.Animations.WrongItem:
				return 1.7f;
			case KidInteractiveObject.Animations.UseWheel:
				return 0.863f;
			default:
				return 0f;
		}
	}

	public void VerticalSliceTrigger(bool start)
	{
		if (start)
		{
			_animator.SetTrigger(KidAnimHashIDs.verticalSliceIntroStartTrigger);
		}
		else
		{
			_animator.SetTrigger(KidAnimHashIDs.verticalSliceIntroEndTrigger);
		}
	}

	public void Interrupt()
	{
		_animator.SetTrigger(KidAnimHashIDs.interruptTrigger);
	}

	public void ResetInterruptTrigger()
	{
		_animator.ResetTrigger(KidAnimHashIDs.interruptTrigger);
	}

	public void PlayAnimation(string animName)
	{
		// Crossfades to the named state on layer 0 over 0.25 of the normalized time.
		_animator.CrossFade(animName, 0.25f, 0);
	}

	public Animator GetAnimator()
	{
		return _animator;
	}

	public PrineVia.TBAudioActor GetAudioActor()
	{
		return _audioActor;
	}

	public void PlayEndingCinematic()
	{
		_animator.SetTrigger(KidAnimHashIDs.endingCinematicTrigger);
	}

	private void OnWave()
	{
		// Waves are ignored unless SetCanInteractWithPlayer(true) was called.
		if (_canInteractWithPlayer)
		{
			InteractWithPlayer();
		}
	}
}
