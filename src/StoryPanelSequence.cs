using System.Collections;
using UnityEngine;
using PrineVia;

/// <summary>
/// Shows the story panels (this object's children, in order) one after another. The click button
/// turns to the next panel early; the app button skips the rest of the sequence.
/// </summary>
public class StoryPanelSequence : MonoBehaviour
{
	public float panelDuration = 6f;

	private bool _playing;
	private bool _skipping;

	public void PlaySequence()
	{
		StartCoroutine(PlayRoutine());
	}

	IEnumerator PlayRoutine()
	{
		_playing = true;
		_skipping = false;
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(false);
		}

		for (int i = 0; i < transform.childCount && !_skipping; i++)
		{
			GameObject panel = transform.GetChild(i).gameObject;
			panel.SetActive(true);
			// The press that showed this panel must not also turn it.
			yield return null;

			float time = 0f;
			while (time < panelDuration)
			{
				if (TBDaydreamController.GetButtonDown(TBAVRInputType.AppButton))
				{
					_skipping = true;
					break;
				}
				if (TBDaydreamController.GetButtonDown(TBAVRInputType.ClickButton))
				{
					break;
				}
				time += Time.deltaTime;
				yield return null;
			}
			panel.SetActive(false);
		}
		_playing = false;
	}

	/// <summary>
	/// True from PlaySequence until the last panel is gone.
	/// </summary>
	public bool IsPlayingSequence()
	{
		return _playing;
	}

	/// <summary>
	/// True when the player skipped the panels rather than watching them to the end.
	/// </summary>
	public bool IsPanelBeingSkipped()
	{
		return _skipping;
	}
}
