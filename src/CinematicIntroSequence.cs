/*
 * Runs the opening cinematic as one coroutine that starts from Start and waits on flags set by
 * tweens, callbacks and the wave event. The order is story panels, the white-out room with the
 * kid, a raise-hand prompt and a world reveal, then a wave prompt and finally the movement
 * tutorial. The atlas-group renderers are switched to whiteout materials at the start and to the
 * target environment materials after the reveal. Each stage also changes global singletons such as
 * the camera, the fade sphere, the audio and the kid's attention.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;

public class CinematicIntroSequence : CinematicSequence
{
	public CameraZone introZone;

	public bool skipIntroPanels;

	public bool skip3DIntro;

	public Renderer[] environmentAtlases;

	public GameObject[] atlasGroups;

	public Renderer[] targetEnvironmentAtlases;

	public GameObject[] environmentContainers;

	private Material[] environmentFadeMaterials;

	public Material[] whiteoutAtlasMaterials;

	[Header("Tutorial Sequences")]
	public TutorialSequences raiseHandSequence;

	public TutorialSequences waveSequence;

	public TutorialSequences movementSequence;

	public Collider startTreeCollider;

	private Animator _handAnimator;

	/// <summary>
	/// Set only by the OnComplete of the first fade tween. Until then, Start keeps pushing
	/// _fadeCompletion to the fade sphere.
	/// </summary>
	private bool _hasPulsed;

	private bool _receivedWave;

	/// <summary>
	/// Set at the end of FadeReveal. It is the only exit from the per-frame loop in
	/// WorldRevealPulse.
	/// </summary>
	private bool _isFaded;

	/// <summary>
	/// Fade value that the coroutines pass to CinematicFadeSphere.SetFade. It is tweened from 0.58
	/// up to 0.75 over 2s and later back down to 0.55 over 7s.
	/// </summary>
	private float _fadeCompletion = 0.58f;

	private int _shaderWorldVector;

	private int _shaderWhiteoutAmount;

	protected override void Awake()
	{
		base.Awake();
		// Kid attention stays off through the cinematic and is turned back on only after the world
		// reveal in Start.
		Kid.instance.Controller.SetAttentionEnabled(false);
	}

	private void OnEnable()
	{
		PlayerHand.OnWave += ReceiveWave;
	}

	private void OnDisable()
	{
		PlayerHand.OnWave -= ReceiveWave;
	}

	private IEnumerator Start()
	{
		// Property IDs are cached here, before any loop in Start or FadeColor writes whiteout
		// values.
		_shaderWorldVector = Shader.PropertyToID("_WorldCenter");
		_shaderWhiteoutAmount = Shader.PropertyToID("_WhiteoutAmount");
		if (BlobShadowManager.instance != null)
		{
			BlobShadowManager.instance.enabled = false;
		}
		// whiteoutAtlasMaterials is indexed in step with atlasGroups, so it must be at least as
		// long as atlasGroups.
		for (int i = 0; i < atlasGroups.Length; i++)
		{
			SetMaterialsForChildren(atlasGroups[i], whiteoutAtlasMaterials[i]);
		}
		_handAnimator = PlayerHand.instance.GetHandTransform().GetComponentInChildren<Animator>();
		ThirdPersonFollowCamera.instance.SetRooted(true);
		ToggleHand(false);
		ToggleReticle(false);
		ToggleKid(false);
		KidIK.instance.ToggleCheckPlayerPosition(false);
		CinematicFadeSphere.instance.ToggleParticles(false);
		
		AmbientSoundController.instance.StopAmbienceTracks(0f);
		if (!skipIntroPanels)
		{
			StartStoryPanelSequence();
			while (storyPanelSequence.IsPlayingSequence())
			{
				yield return null;
			}
			Debug.Log("Finished story panel sequence!");
			// When the panels are skipped, the playlist fades to silence over the 1s white fade.
			// It is then paused and its volume set back to 1 at once.
			if (storyPanelSequence.IsPanelBeingSkipped())
			{
				MasterAudio.FadePlaylistToVolume(0f, 1f);
			}
			PrineVia.TBFade.FadeOut(1f, Color.white);
			while (PrineVia.TBFade.IsFading())
			{
				yield return null;
			}
			if (storyPanelSequence.IsPanelBeingSkipped())
			{
				MasterAudio.PausePlaylist();
				MasterAudio.FadePlaylistToVolume(1f, 0f);
			}
		}
		CameraZoneManager.instance.ChangeToZone(introZone);
		if (SkyboxContainer.instance != null)
		{
			SkyboxContainer.instance.gameObject.SetActive(true);
		}
		ToggleKid(true);
		ThirdPersonFollowCamera.instance.transform.position = introZone.GetOrientationTransform().position;
		ThirdPersonFollowCamera.instance.transform.rotation = introZone.GetOrientationTransform().rotation;
		// With skip3DIntro set, everything up to the movement tutorial is skipped and the
		// environment containers are left as they are.
		if (!skip3DIntro)
		{
			for (int j = 0; j < environmentContainers.Length; j++)
			{
				environmentContainers[j].gameObject.SetActive(false);
			}
			CinematicFadeSphere.instance.gameObject.SetActive(true);
			CinematicFadeSphere.instance.SetColor(Color.white);
			CinematicFadeSphere.instance.transform.localScale = Vector3.one * 0.5f;
			CinematicFadeSphere.instance.transform.localEulerAngles = new Vector3(30f, 0f, 0f);
			// All atlases start fully whited out and share one world centre, the first atlas's
			// position. The loop only runs when the array is non-empty, so index 0 exists.
			for (int i = 0; i < environmentAtlases.Length; i++)
			{
				environmentAtlases[i].sharedMaterial.SetFloat(_shaderWhiteoutAmount, 1f);
				environmentAtlases[i].sharedMaterial.SetVector(_shaderWorldVector, environmentAtlases[0].transform.position);
			}
			// The wind loop starts and one frame passes before it is set silent. Its group then
			// fades up to volume 1 over 2s.
			PlaySoundResult windLoop = MasterAudio.PlaySound3DAtTransform("Cinematic_WindLoop", transform);
			yield return null;
			windLoop.ActingVariation.AdjustVolume(0f);
			MasterAudio.FadeSoundGroupToVolume("Cinematic_WindLoop", 1f, 2f);
			yield return new WaitForSeconds(2f);
			PrineVia.TBFade.FadeIn(2f);
			yield return StartCoroutine(KidIntroSequence());
			// The tween only writes the field, so the loop below copies it into the fade sphere
			// each frame until OnComplete sets _hasPulsed after 2s.
			DOTween.To(() => _fadeCompletion, delegate(float x)
			{
				_fadeCompletion = x;
			}, 0.75f, 2f).SetEase(Ease.OutSine).OnComplete(ContinueIntroSequence);
			while (!_hasPulsed)
			{
				CinematicFadeSphere.instance.SetFade(_fadeCompletion);
				yield return null;
			}
			yield return new WaitForSeconds(4f);
			yield return StartCoroutine(WaitForHandPosition());
			MasterAudio.TriggerNextPlaylistClip();
			Kid.instance.GetComponentInChildren<Animator>().SetTrigger("introCinematicContinueTrigger");
			StartParticles();
			yield return StartCoroutine(RevealWorld());
			Kid.instance.Controller.SetAttentionTarget(PrineVia.TBCameraRig.instance.GetTBCenter(), false, true);
			Kid.instance.Controller.SetAttentionEnabled(true);
			if (BlobShadowManager.instance != null)
			{
				BlobShadowManager.instance.enabled = true;
			}
			MasterAudio.FadeSoundGroupToVolume("Cinematic_WindLoop", 0f, 1f);
			// If a wave arrives within 2s, CancelInvoke below stops the wave tutorial from ever
			// showing.
			Invoke("ShowWaveTutorial", 2f);
			while (!_receivedWave)
			{
				yield return new WaitForSeconds(0.1f);
			}
			MasterAudio.StopAllOfSound("Cinematic_WindLoop");
			CancelInvoke("ShowWaveTutorial");
			waveSequence.StopSequence();
			Kid.instance.GetComponentInChildren<Animator>().SetTrigger("introCinematicContinueTrigger");

			yield return new WaitForSeconds(11f);
		}
		ToggleReticle(true);
		ThirdPersonFollowCamera.instance.SetRooted(false);
		MasterAudio.TriggerNextPlaylistClip();

		movementSequence.StartSequence();
		// The tree collider stays disabled until the player first moves the kid with the reticle.
		while (!ReticleKidNavArrow.instance.IsMovingKid())
		{
			yield return null;
		}
		startTreeCollider.enabled = true;
		Kid.instance.GetComponentInChildren<Animator>().SetTrigger("introCinematicContinueTrigger");
	}

	private IEnumerator KidIntroSequence()
	{
		Kid.instance.GetComponentInChildren<Animator>().SetTrigger("introCinematicStartTrigger");
		yield return null;
	}

	private void ContinueIntroSequence()
	{
		_hasPulsed = true;
	}

	private IEnumerator WaitForHandPosition()
	{
		// A dot product of at least 0.35 with world up means the hand's up axis is within about
		// 69.5 degrees of vertical. The prompt appears after 2s unless the hand is raised sooner.
		bool handIsStretched = false;
		Invoke("ShowRaiseHandSequence", 2f);
		while (!handIsStretched)
		{
			if (Vector3.Dot(PlayerHand.instance.GetHandTransform().up, Vector3.up) >= 0.35f)
			{
				handIsStretched = true;
				raiseHandSequence.StopSequence();
				CancelInvoke("ShowRaiseHandSequence");
				Debug.Log("Hand stretched! Rotation is " + PrineVia.TBDaydreamController.GetRotation());
			}
			yield return null;
		}
		// FadeColor is started without waiting on it. Its 6s whiteout fade overlaps the world
		// reveal.
		StartCoroutine(FadeColor());
		MasterAudio.PlaySound3DFollowTransform("intro_hand_appear_sfx_bed", PlayerHand.instance.GetHandTransform(), 1f, 1f);
		PoolBoss.SpawnInPool("VFX_HandAppear_Start", PlayerHand.instance.GetHandTransform().position, Quaternion.identity);
	}

	private void ShowRaiseHandSequence()
    {
		// Shrinks the tutorial message while the hand prompt shows. WorldRevealPulse sets it back
		// to 0.002.
		TutorialMessage.instance.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
        raiseHandSequence.StartSequence();
	}

	private void ShowWaveTutorial()
	{
		Debug.Log("Showing wave tutorial...");
		waveSequence.StartSequence();
	}

	private IEnumerator RevealWorld()
	{
		Debug.Log("Starting world reveal!");
		ToggleHand(true);
		_handAnimator.SetInteger("cinematicInt", 0);
		_handAnimator.SetTrigger("cinematicTrigger");
		DaydreamUIController.instance.gameObject.SetActive(false);
		// Raises the hand's sorting order during the reveal. WorldRevealPulse lowers it back to 1
		// afterwards.
		_handAnimator.GetComponentInChildren<SkinnedMeshRenderer>().sortingOrder = 11;
		yield return StartCoroutine(WorldRevealPulse(0.55f));
	}

	private IEnumerator WorldRevealPulse(float target)
	{
		// The particles are parented to the hand, so they follow it. Four local values are tweened
		// over 7s and applied each frame until FadeReveal sets _isFaded. That is roughly 4s + 2s
		// fade + 1s later, so the tweens have about finished by then.
		ParticleSystem handFormingVFX = PoolBoss.SpawnInPool("VFX_HandForming", PlayerHand.instance.GetHandTransform().position, Quaternion.identity).GetComponent<ParticleSystem>();
		handFormingVFX.transform.MakeZeroedChildOf(PlayerHand.instance.GetHandTransform());
		handFormingVFX.transform.localPosition = new Vector3(0f, 0.08f, 0f);
		DOTween.To(() => _fadeCompletion, delegate(float x)
		{
			_fadeCompletion = x;
		}, 0.55f, 7f).SetEase(Ease.InQuad);
		float particleRadius = 1f;
		float particleZPosition = 0.9f;
		float handParticlesEmissionRate = 50f;
		float handParticleSize = 0.025f;
		StartCoroutine(FadeReveal());
		DOTween.To(() => handParticlesEmissionRate, delegate(float x)
		{
			handParticlesEmissionRate = x;
		}, 300f, 7f).SetEase(Ease.InQuad);
		DOTween.To(() => particleRadius, delegate(float x)
		{
			particleRadius = x;
		}, 5f, 7f).SetEase(Ease.InQuad);
		DOTween.To(() => particleZPosition, delegate(float x)
		{
			particleZPosition = x;
		}, 0f, 7f).SetEase(Ease.InQuad);
		DOTween.To(() => handParticleSize, delegate(float x)
		{
			handParticleSize = x;
		}, 0.2f, 7f).SetEase(Ease.InQuad);
		while (!_isFaded)
		{
			handFormingVFX.transform.localScale = Vector3.one * handParticleSize;
			handFormingVFX.SetEmissionRate(handParticlesEmissionRate);
			CinematicFadeSphere.instance.SetFade(_fadeCompletion);
			CinematicFadeSphere.instance.SetParticles(particleRadius, particleZPosition);
			yield return null;
		}
		PoolBoss.Despawn(handFormingVFX.transform);
		
		TutorialMessage.instance.transform.localScale = new Vector3(0.002f,0.002f,0.002f);
		
		PrineVia.TBFade.FadeIn(1f);
		
		_handAnimator.GetComponentInChildren<SkinnedMeshRenderer>().sortingOrder = 1;
		PlayerHand.instance.SetWaveDetection(true);
	}

	/// <summary>
	/// Waits 4s, then fades to white over 2s. Behind the white it shows the environment and swaps
	/// the atlas groups to their target materials, waits 1s, starts ambience and flags completion.
	/// </summary>
	private IEnumerator FadeReveal()
	{
		yield return new WaitForSeconds(4f);
		PrineVia.TBFade.FadeOut(2f, Color.white);
		while (PrineVia.TBFade.IsFading())

		{
			yield return null;
		}
		for (int i = 0; i < environmentContainers.Length; i++)
		{
			environmentContainers[i].gameObject.SetActive(true);
		}
		
		for (int a = 0; a < atlasGroups.Length; a++)
		{
			Renderer[] renderers = atlasGroups[a].GetComponentsInChildren<Renderer>();
			for (int i = 0; i < renderers.Length; i++)
			{
				// targetEnvironmentAtlases is paired by index with atlasGroups, just as
				// whiteoutAtlasMaterials is.
				renderers[i].sharedMaterial = targetEnvironmentAtlases[a].sharedMaterial;
			}
		}
		yield return new WaitForSeconds(1f);
		AmbientSoundController.instance.PlayAmbienceTracks();
		_isFaded = true;
		CinematicFadeSphere.instance.ToggleParticles(false);
		CinematicFadeSphere.instance.gameObject.SetActive(false);
	}

	private IEnumerator FadeColor()
	{
		float worldFade = 1f;
		DOTween.To(() => worldFade, delegate(float x)
		{
			worldFade = x;
		}, 0.8f, 6f).SetEase(Ease.InCirc);
		// worldFade goes from 1 to exactly 0.8 over 6s. Once the tween ends the loop exits, and
		// the whiteout then jumps straight to 0.
		while (worldFade > 0.8f)
		{
			for (int i = 0; i < environmentAtlases.Length; i++)
			{
				environmentAtlases[i].sharedMaterial.SetFloat(_shaderWhiteoutAmount, worldFade);
			}
			yield return null;
		}
		for (int i = 0; i < environmentAtlases.Length; i++)
		{
			environmentAtlases[i].sharedMaterial.SetFloat(_shaderWhiteoutAmount, 0f);
		}
	}

	/// <summary>
	/// Assigning sharedMaterial replaces the material on every renderer found, which by default
	/// includes only active children.
	/// </summary>
	private void SetMaterialsForChildren(GameObject parentObject, Material mat)
	{
		Renderer[] renderers = parentObject.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].sharedMaterial = mat;
		}
	}

	/// <summary>
	/// Wave detection is switched back on at the end of WorldRevealPulse and turned off here after
	/// the first wave.
	/// </summary>
	private void ReceiveWave()
	{
		_receivedWave = true;
		PlayerHand.instance.SetWaveDetection(false);
	}

	private void StartParticles()
	{
		CinematicFadeSphere.instance.ToggleParticles(true);
	}
}
