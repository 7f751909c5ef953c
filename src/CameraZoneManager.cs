using System.Collections;
using UnityEngine;
using DG.Tweening;
using PrineVia;

/// <summary>
/// Keeps the current camera zone. At start the zone marked startingZone becomes current. When
/// the kid walks into a zone trigger, control is taken, the kid walks out through the trigger,
/// the view fades, the kid is moved to the paired trigger, its zone becomes current, the view
/// fades back in and the kid walks in before control is returned.
/// </summary>
public class CameraZoneManager : MonoBehaviour
{
	public static CameraZoneManager instance;

	public delegate void ZoneChangedEvent(CameraZone zone);
	public static event ZoneChangedEvent OnZoneChanged;

	public float fadeTime = 0.5f;

	private CameraZone _currentZone;
	private bool _changingZones;

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		CameraZone[] zones = FindObjectsOfType<CameraZone>();
		for (int i = 0; i < zones.Length; i++)
		{
			if (zones[i].startingZone)
			{
				ChangeToZone(zones[i]);
				break;
			}
		}
	}

	public CameraZone GetCurrentZone()
	{
		return _currentZone;
	}

	/// <summary>
	/// Makes zone current: it is switched on before the change is announced (an inactive zone
	/// would not hear it), and the follow camera takes the zone's orientation, height and distance
	/// around the kid.
	/// </summary>
	public void ChangeToZone(CameraZone zone)
	{
		_currentZone = zone;
		zone.gameObject.SetActive(true);
		ThirdPersonFollowCamera.instance.transform.rotation = zone.GetOrientationTransform().rotation;
		ThirdPersonFollowCamera.instance.SetCameraValsInstant(zone.height, zone.distance);
		ThirdPersonFollowCamera.instance.SetCameraPositionsRelativeToOrientation(zone.height, zone.distance, Kid.instance.transform.position);
		if (OnZoneChanged != null)
		{
			OnZoneChanged(zone);
		}
	}

	/// <summary>
	/// Entering a trigger during a zone change (the kid lands in the paired trigger) is ignored.
	/// </summary>
	public void OnZoneTriggerEntered(CameraZoneTrigger.ZoneDefinition zoneDefs)
	{
		if (_changingZones)
		{
			return;
		}
		StartCoroutine(ChangeZoneRoutine(zoneDefs));
	}

	public void OnZoneTriggerExited(CameraZoneTrigger trigger)
	{
		Kid.instance.SetLastCameraZoneTriggerExited(trigger);
	}

	private IEnumerator ChangeZoneRoutine(CameraZoneTrigger.ZoneDefinition zoneDefs)
	{
		_changingZones = true;
		// Ends a click in progress as a release would, then takes the controls away.
		ReticleManager.instance.OnClickUp();
		PlayerInput.instance.SetHasControl(false);

		yield return StartCoroutine(WalkKidTo(zoneDefs.exitPoint));
		TBFade.FadeOut(fadeTime, null, true, Ease.Linear);
		while (TBFade.IsFading())
		{
			yield return null;
		}

		Kid.instance.transform.position = zoneDefs.teleportPoint.position;
		Kid.instance.transform.rotation = zoneDefs.teleportPoint.rotation;
		// The paired trigger's zone, read now that every zone has woken and told its triggers.
		ChangeToZone(zoneDefs.pairedTrigger.GetCameraZone());

		TBFade.FadeIn(fadeTime, true, Ease.Linear);
		yield return StartCoroutine(WalkKidTo(zoneDefs.entrancePoint));
		while (TBFade.IsFading())
		{
			yield return null;
		}

		PlayerInput.instance.SetHasControl(true);
		_changingZones = false;
	}

	private IEnumerator WalkKidTo(Transform point)
	{
		Kid.instance.Controller.SetDestinationTransform(point, false, 0.2f);
		while (Kid.instance.Controller.DestinationTransformIs(point))
		{
			yield return null;
		}
	}
}
