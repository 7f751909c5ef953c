/*
 * Plays a stereo ambience bed as two 3D sounds, a left and a right cue, each following an empty
 * anchor object parented to the camera rig so the pair stays offset to either side of the camera.
 * SetupAmbienceTracks must run first: it creates the anchors, picks the cue pair for a track and
 * starts it. After that the pair can be stopped with an optional fade, or crossfaded to another
 * pair. During a crossfade the outgoing pair is kept in the _old fields until a delayed Invoke
 * stops it, and the getters always return the pair that is current.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class AmbientSoundController : MonoBehaviour {
	/// <summary>
	/// Assigned in SetupAmbienceTracks, not Awake, so it stays null until a level sets up its
	/// ambience.
	/// </summary>
	public static AmbientSoundController instance;

	private Transform _ambienceLeftObject;

	private Transform _ambienceRightObject;

	private string _ambienceLeft;

	private string _ambienceRight;

	private PlaySoundResult _ambienceLeftSoundResult;

	private PlaySoundResult _ambienceRightSoundResult;

	/// <summary>
	/// Outgoing pair of the latest crossfade; StopOldTracks null-checks these because no crossfade
	/// may have happened yet.
	/// </summary>
	private PlaySoundResult _oldLeft;

	private PlaySoundResult _oldRight;

	public void SetupAmbienceTracks(LevelDefinitions.AmbianceTracks track)
	{
		instance = this;
		// A track value with no case here leaves the previous cue names in place.
		switch (track)
		{
			case LevelDefinitions.AmbianceTracks.ForestWind:
				_ambienceLeft = "Forest_WindAmbiance_L";
				_ambienceRight = "Forest_WindAmbiance_R";
				break;
			case LevelDefinitions.AmbianceTracks.Cave:
				_ambienceLeft = "cav_amb_L";
				_ambienceRight = "cav_amb_R";
				break;
			case LevelDefinitions.AmbianceTracks.Junkyard:
				_ambienceLeft = "Junkyard_Amb_L";
				_ambienceRight = "Junkyard_Amb_R";
				break;
			case LevelDefinitions.AmbianceTracks.PreStorm:
				_ambienceLeft = "for_prestorm_L";
				_ambienceRight = "for_prestorm_R";
				break;
			case LevelDefinitions.AmbianceTracks.Storm:
				_ambienceLeft = "for_storm_L";
				_ambienceRight = "for_storm_R";
				break;
		}
		// The anchors sit 2 units to the left and right of the rig and 2 units up. Because they
		// are children of the rig, the two cues stay on either side of the camera as it moves and
		// turns.
		_ambienceLeftObject = new GameObject().transform;
		_ambienceLeftObject.SetParent(PrineVia.TBCameraRig.instance.transform);
		_ambienceLeftObject.localPosition = new Vector3(-2f, 2f, 0f);
		_ambienceRightObject = new GameObject().transform;
		_ambienceRightObject.SetParent(PrineVia.TBCameraRig.instance.transform);
		_ambienceRightObject.localPosition = new Vector3(2f, 2f, 0f);
		PlayAmbienceTracks();
	}

	public void PlayAmbienceTracks()
	{
		// Cancels a stop still pending from StopAmbienceTracks, so restarting during its fade is
		// not cut off when that Invoke fires.
		CancelInvoke("StopTracksImmediately");
		_ambienceLeftSoundResult = DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransform(_ambienceLeft, _ambienceLeftObject);
		_ambienceRightSoundResult = DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransform(_ambienceRight, _ambienceRightObject);
	}

	public void StopAmbienceTracks(float fadeDuration = 0f)
	{
		_ambienceLeftSoundResult.ActingVariation.FadeOutNow(fadeDuration);
		_ambienceRightSoundResult.ActingVariation.FadeOutNow(fadeDuration);
		// Even with the default fadeDuration of 0 the hard stop goes through Invoke, so
		// PlayAmbienceTracks can still cancel it.
		Invoke("StopTracksImmediately", fadeDuration);
	}

	public void CrossfadeToNewTrack(LevelDefinitions.AmbianceTracks newTrack)
	{
		switch (newTrack)
		{
			case LevelDefinitions.AmbianceTracks.ForestWind:
				_ambienceLeft = "Forest_WindAmbiance_L";
				_ambienceRight = "Forest_WindAmbiance_R";
				break;
			case LevelDefinitions.AmbianceTracks.Cave:
				_ambienceLeft = "cav_amb_L";
				_ambienceRight = "cav_amb_R";
				break;
			case LevelDefinitions.AmbianceTracks.Junkyard:
				_ambienceLeft = "Junkyard_Amb_L";
				_ambienceRight = "Junkyard_Amb_R";
				break;
			case LevelDefinitions.AmbianceTracks.PreStorm:
				_ambienceLeft = "for_prestorm_L";
				_ambienceRight = "for_prestorm_R";
				break;
			case LevelDefinitions.AmbianceTracks.Storm:
				_ambienceLeft = "for_storm_L";
				_ambienceRight = "for_storm_R";
				break;
		}
		// The new cues start at volume 0 and rise to 1 over 0.5 seconds while the old pair fades
		// out over the same 0.5 seconds.
		PlaySoundResult newLeft = DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransform(_ambienceLeft, _ambienceLeftObject);
		PlaySoundResult newRight = DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransform(_ambienceRight, _ambienceRightObject);
		newRight.ActingVariation.AdjustVolume(0f);
		newLeft.ActingVariation.AdjustVolume(0f);
		_oldLeft = _ambienceLeftSoundResult;
		_oldRight = _ambienceRightSoundResult;
		_oldLeft.ActingVariation.FadeOutNow(0.5f);
		_oldRight.ActingVariation.FadeOutNow(0.5f);
		newRight.ActingVariation.FadeToVolume(1f, 0.5f);
		newLeft.ActingVariation.FadeToVolume(1f, 0.5f);
		_ambienceLeftSoundResult = newLeft;
		_ambienceRightSoundResult = newRight;
		// One second leaves the 0.5 second fades finished before the outgoing pair is stopped.
		Invoke("StopOldTracks", 1f);
	}

	public PlaySoundResult GetLeftTrack()
	{
		return _ambienceLeftSoundResult;
	}

	public PlaySoundResult GetRightTrack()
	{
		return _ambienceRightSoundResult;
	}

	private void StopTracksImmediately()
	{
		_ambienceRightSoundResult.ActingVariation.Stop(false, false);
		_ambienceLeftSoundResult.ActingVariation.Stop(false, false);
		// Also stops any pair still fading out from a crossfade.
		StopOldTracks();
	}

	private void StopOldTracks()
	{
		if (_oldLeft != null)
		{
			_oldLeft.ActingVariation.Stop(false, false);
		}
		if (_oldRight != null)
		{
			_oldRight.ActingVariation.Stop(false, false);
		}
	}
}
