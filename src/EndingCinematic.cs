/*
 * Drives the ending cinematic through public entry points that outside callers invoke in order.
 * Play starts it, SlowTime and ResetTimeSpeed bend Time.timeScale, MoveCameraForSelfie repositions
 * the camera and End fades to the credits zone and the EndingStoryPanel. The time-scale coroutines
 * measure real time, so they keep running while the game clock is slowed or stopped. They share
 * one coroutine host, so ResetTimeSpeed's StopAllCoroutines also ends any other routine running on
 * this component.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;

public class EndingCinematic : MonoBehaviour
{
	public static EndingCinematic instance;

	public Transform kidStartingPoint;

	public ScriptedSequence ScriptedSequence;

	public Animator DumpTruck;

	public Animator Dog;

	public Animator Mattress;

	public Transform selfieLocation;

	public AnimationCurve timeEaseIn;

	public AnimationCurve timeEaseOut;

	public DynamicSoundGroupCreator boySounds;

	public DynamicSoundGroupCreator girlSounds;

	public CameraZone creditsZone;

	public EndingStoryPanel storyPanel;

	private int _dumpTrigger;

	private int _endingCinematicTrigger;

	private int _bounceTrigger;

	private bool _mattressInPlace;


	private void Awake()
	{
		// Sets the static instance and caches the trigger hashes. It also instantiates the boy or
		// girl sound groups to match the session's kid type.
		instance = this;
		_dumpTrigger = Animator.StringToHash("dumpTrigger");
		_endingCinematicTrigger = Animator.StringToHash("endingCinematicTrigger");
		_bounceTrigger = Animator.StringToHash("bounceTrigger");
		if (SessionManager.instance.GetKidType() == KidType.Boy)
		{
			Object.Instantiate(boySounds);
		}
		else
		{
			Object.Instantiate(girlSounds);
		}
	}

	public void Play()
	{
		PlayerInput.instance.SetCanPause(false);
		Transform kidTransform = Kid.instance.transform;
		MasterAudio.FadePlaylistToVolume(0f, 1f);
		ScriptedSequence.PlayNextActionGroup();
		// SetUpdate(true) makes these tweens run on unscaled time, so the kid still reaches the
		// start point if the time scale has been lowered.
		kidTransform.DOMove(kidStartingPoint.position, 1f).SetEase(Ease.Linear).SetUpdate<Tweener>(true);
		kidTransform.DORotate(kidStartingPoint.eulerAngles, 1f).SetEase(Ease.Linear).SetUpdate<Tweener>(true);
		Kid.instance.Anim.PlayEndingCinematic();
		MasterAudio.TriggerNextPlaylistClip();
		MasterAudio.FadePlaylistToVolume(1f, 0f);
		DumpTruck.SetTrigger(_dumpTrigger);
		Dog.SetTrigger(_endingCinematicTrigger);
	}

	public void SlowTime()
	{
		// Once the mattress is flagged in place, neither the slow-motion sound nor the slowdown
		// starts.
		if (!_mattressInPlace)
		{
			GetComponent<TriggeredAudio>().FadeInSound2D(0.5f);
			StartCoroutine(SlowTimeRoutine());
		}
	}

	/// <summary>
	/// Runs in three phases on real time. The scale eases from 1 to 0.05 over 1.5s, holds for 2s,
	/// then eases from 0.05 to 0 over 2s. Each phase evaluates timeEaseIn on a 0–1 fraction. For
	/// example, 0.75s into the first phase it evaluates the curve at 0.5.
	/// </summary>
	private IEnumerator SlowTimeRoutine()
	{
		float startTime = Time.realtimeSinceStartup;
		float duration = 1.5f;
		float endTime = startTime + duration;
		while (Time.realtimeSinceStartup < endTime)
		{
			SetTimeScale(Mathf.Lerp(1f, 0.05f, timeEaseIn.Evaluate((Time.realtimeSinceStartup - startTime) / duration)));
			yield return null;
		}
		SetTimeScale(0.05f);
		startTime = Time.realtimeSinceStartup;
		duration = 2f;
		endTime = startTime + duration;
		while (Time.realtimeSinceStartup < endTime)
		{
			yield return null;
		}
		startTime = Time.realtimeSinceStartup;
		duration = 2f;
		endTime = startTime + duration;
		while (Time.realtimeSinceStartup < endTime)
		{
			SetTimeScale(Mathf.Lerp(0.05f, 0f, timeEaseIn.Evaluate((Time.realtimeSinceStartup - startTime) / duration)));
			yield return null;
		}
		SetTimeScale(0f);
	}

	public void ResetTimeSpeed()
	{
		// Stops SlowTimeRoutine before the reset begins. Without this, the two routines would keep
		// overwriting Time.timeScale.
		StopAllCoroutines();
		GetComponent<TriggeredAudio>().FadeOutSound2D(1f);
		MasterAudio.TriggerNextPlaylistClip();
		MasterAudio.FadePlaylistToVolume(1f, 0f);
		StartCoroutine(ResetTimeSpeedRoutine());
		Kid.instance.Anim.GetAnimator().gameObject.SendMessage("PlayCineEndingVO");
	}

	public void BounceMattress()
	{
		Mattress.SetTrigger(_bounceTrigger);
	}

	/// <summary>
	/// Each frame lerps from the current scale, not a fixed start, so progress compounds. For
	/// example, from 0 with a curve value of 0.5 the scale becomes 0.5, and the next frame at 0.6
	/// it becomes 0.8. After 2s the scale is set to exactly 1.
	/// </summary>
	private IEnumerator ResetTimeSpeedRoutine()
	{
		float startTime = Time.realtimeSinceStartup;
		float duration = 2f;
		float endTime = startTime + duration;
		while (Time.realtimeSinceStartup < endTime)
		{
			SetTimeScale(Mathf.Lerp(Time.timeScale, 1f, timeEaseOut.Evaluate((Time.realtimeSinceStartup - startTime) / duration)));
			yield return null;
		}
		SetTimeScale(1f);
	}

	private void SetTimeScale(float val)
	{
		Time.timeScale = val;
	}

	public void SubscribeToKidDestinationReached()
	{
		Kid.instance.Controller.OnReachedDestination += OnKidInPosition;
	}

	private void OnKidInPosition()
	{
		// Unsubscribes before calling Play, so one subscription starts the cinematic only once.
		Kid.instance.Controller.OnReachedDestination -= OnKidInPosition;
		Play();
	}

	public void MoveCameraForSelfie()
	{
		StartCoroutine(MoveCameraForSelfieRoutine());
	}

	private IEnumerator MoveCameraForSelfieRoutine()
	{
		ThirdPersonFollowCamera.instance.SetRooted(true);
		// The camera is moved to the selfie spot while the screen is black. It then fades in over
		// 0.5s.
		PrineVia.TBFade.FadeOut(0.25f, Color.black);
		while (PrineVia.TBFade.IsFading())
		{
			yield return null;
		}
		ReticleManager.instance.ToggleParticleTrail(false, true);
		ReticleManager.instance.reticlePointer.ToggleSpriteRenderer(false);
		PrineVia.TBCameraRig.instance.SetCameraScale(1f);
		ThirdPersonFollowCamera.instance.transform.position = selfieLocation.position;
		ThirdPersonFollowCamera.instance.transform.rotation = selfieLocation.rotation;
		PrineVia.TBFade.FadeIn(0.5f);
	}

	public void End()
	{
		StartCoroutine(EndRoutine());
	}

	/// <summary>
	/// WaitForSeconds below uses scaled time, so this routine needs Time.timeScale above 0 to get
	/// past it.
	/// </summary>
	private IEnumerator EndRoutine()
	{
		InstantCamera.instance.Flash();
		PrineVia.TBFade.FadeOut(0.25f, Color.white);
		AmbientSoundController.instance.StopAmbienceTracks(1f);
		while (PrineVia.TBFade.IsFading())
		{
			yield return null;
		}
		PoolBoss.Despawn(InstantCamera.instance.transform);
		yield return new WaitForSeconds(0.5f);
		// Unroots the camera, moves it into the credits zone, then roots it again and locks
		// movement so it stays at that orientation.
		ThirdPersonFollowCamera.instance.SetRooted(false);
		CameraZoneManager.instance.ChangeToZone(creditsZone);
		ThirdPersonFollowCamera.instance.transform.position = creditsZone.GetOrientationTransform().position;
		ThirdPersonFollowCamera.instance.transform.rotation = creditsZone.GetOrientationTransform().rotation;
		ThirdPersonFollowCamera.instance.SetRooted(true);
		ThirdPersonFollowCamera.instance.SetCameraCanMove(false);
		Kid.instance.gameObject.SetActive(false);
		SkyboxContainer.instance.ambientParticles.gameObject.SetActive(false);
		PrineVia.TBFade.FadeIn(1f);
		storyPanel.StartPlaying();
	}

	public void SetMattressInPlace(bool val)
	{
		_mattressInPlace = val;
	}
}
