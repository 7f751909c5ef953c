/*
 * Plays the final photo and hand image on a fixed timer, fades through white, then hands off to
 * the credits. It restarts the playlist and re-enables pausing along the way. Timeline: wait 1s,
 * fade the photo in over 3s, wait 4s, tint the hand over 1.5s, and snap it white at 2.5s. It then
 * waits 3.5s, fades to white over 2s and holds 2s before clearing.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class EndingStoryPanel : MonoBehaviour
{
	public GameObject creditsSequence;

	public CanvasGroup photoGroup;

	public Image handImage;

	public CinematicFadeSphere fadeSphere;

	public void StartPlaying()
	{
		// The fade sphere is optional. When one is assigned, it is shown fully faded before the
		// photo appears.
		if (fadeSphere != null)
		{
			fadeSphere.gameObject.SetActive(true);
			fadeSphere.SetFade(1f);
		}
		photoGroup.alpha = 0f;
		StartCoroutine(ShowEndingRoutine());
	}

	private IEnumerator ShowEndingRoutine()
	{
		yield return new WaitForSeconds(1f);
		photoGroup.DOFade(1f, 3f);
		yield return new WaitForSeconds(4f);
		handImage.DOColor(Color.white, 1.5f);
		yield return new WaitForSeconds(2.5f);
		handImage.DOColor(Color.white, 0f);
		yield return new WaitForSeconds(3.5f);

		PrineVia.TBFade.FadeOut(2f, Color.white);
		while (PrineVia.TBFade.IsFading())
		{
			yield return null;
		}
		yield return new WaitForSeconds(2f);
		PrineVia.TBFade.FadeIn(0f);
		MasterAudio.TriggerNextPlaylistClip();
		MasterAudio.FadePlaylistToVolume(1f, 0f);
		PlayerInput.instance.SetCanPause(true);
		creditsSequence.gameObject.SetActive(true);
		// Deactivating itself is the last step, so the coroutine has already finished.
		gameObject.SetActive(false);
	}
}
