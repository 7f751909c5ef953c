/*
 * Plays, fades and stops one Master Audio sound group on triggered events. The last
 * PlaySoundResult is kept in _sound, so stop, fade and pitch calls act on the latest sound played.
 */
using UnityEngine;


using DarkTonic.MasterAudio;
using DG.Tweening;

public class TriggeredAudio : MonoBehaviour
{
	#region Sound Effects
	
	[Header("Sound Effects")]

	public string soundGroupName;
	/// <summary>
	/// Each play overwrites this field, so earlier sounds can no longer be stopped from here.
	/// </summary>
	private PlaySoundResult _sound;

	//  optional, uses this object otherwise
	[Tooltip("Optional. If set, the sound will play at the given transform's position instead of on this object.")]
	public Transform soundSourceOverride;
	#endregion

	
	//////////////////////////////////////////////////////////////////////////////////////////////
	///////////////////////////////    Triggered Actions    //////////////////////////////////////
	public void PlaySound()
	{
		if (soundSourceOverride == null)
		{
			// The fallback is written into the public field, so later calls keep following this
			// transform.
			soundSourceOverride = transform;
		}
		_sound = MasterAudio.PlaySound3DFollowTransform(soundGroupName, soundSourceOverride);
	}

	public void PlaySound2D()
	{
		_sound = MasterAudio.PlaySound(soundGroupName);
	}

	public void FadeInSound2D(float time)
	{
		_sound = MasterAudio.PlaySound(soundGroupName);
		// Volume starts at 0 before the fade, so the sound rises from silence to full volume over
		// the given time.
		_sound.ActingVariation.AdjustVolume(0f);
		_sound.ActingVariation.FadeToVolume(1f, time);
	}

	public void StopSound()
	{
		if (_sound != null)
		{
			_sound.ActingVariation.Stop();
		}
	}

	public void SlowSoundToStop()
	{
		// Killing by this object's instance id drops an earlier pitch slide, so repeated calls do
		// not stack. The new slide lowers pitch to 0 over 3 seconds and then calls StopSound.
		DOTween.Kill(gameObject.GetInstanceID());

		_sound.ActingVariation.VarAudio.DOPitch(0f, 3f)
								.OnComplete(StopSound)
								.SetEase(Ease.Linear)
								.SetId(gameObject.GetInstanceID());
	}

	public void FadeOutSound2D(float time)
	{
		if (_sound != null)
		{
			_sound.ActingVariation.FadeToVolume(0f, time);
		}
		// StopSound runs after the fade time even when there is no sound, because StopSound checks
		// for null itself.
		Invoke("StopSound", time);
	}

	public void StartMusic()
	{
		MusicManager.instance.StartLevelMusic();
	}
}
