/*
 * Groups a section of the level under one camera zone. On Awake it collects the child enemies,
 * interactive objects and triggered objects, builds a bounding box from the child colliders, picks
 * the orientation transform, and registers itself with each child CameraZoneTrigger. It listens to
 * CameraZoneManager.OnZoneChanged. When another zone becomes current, it drops its Kid.OnFail
 * handler, marks itself complete and may deactivate its GameObject. When it becomes current, it
 * handles Kid.OnFail: each failure resets the enemies, and resets interactive and triggered
 * objects only while the zone is not complete.
 */
using UnityEngine;

public class CameraZone : MonoBehaviour
{
	[Header("Zone Definitions")]
	[Tooltip("If checked, this zone container will be set inactive when the camera is not in this zone.")]
	public bool disableWhenNotActive = true;
	[Tooltip("If checked, the camera will start in this zone, positioned relative to the kid's position.")]
	public bool startingZone;
	[Tooltip("A child transform that specifies this zone's camera orientation. If not set, the zone's transform will be used instead.")]
	public Transform zoneOrientationTransform;

	private Transform _orientationTransform;
	private CameraZoneTrigger[] _childTriggers;

	[Header("Camera Movement Settings")]
	public float height = 5.0f;
	public float distance = 3.0f;

	/// <summary>
	/// Starts true, so the first OnZoneChanged that names another zone takes every listening zone
	/// through the leave branch.
	/// </summary>
	private bool _isActiveZone = true;
	/// <summary>
	/// Set when the zone is left. This file never sets it back to false, so after leaving, fails no
	/// longer reset interactive or triggered objects here.
	/// </summary>
	private bool _complete;

	private InteractiveObject[] _interactiveObjects;
	private Enemy[] _enemies;
	private TriggeredObject[] _triggeredObjects;

	private Bounds _zoneBounds;
	
	private void Awake()
	{
		InitializeObjectReferences();
		CalculateZoneBounds();

		if (zoneOrientationTransform != null)
		{
			_orientationTransform = zoneOrientationTransform;
		}
		else
		{
			_orientationTransform = transform;
		}
		
		// The triggers are stored in hierarchy order, and GetTrigger(n) indexes that order.
		_childTriggers = GetComponentsInChildren<CameraZoneTrigger>();
		if (_childTriggers != null)
		{
			for (int i = 0; i < _childTriggers.Length; i++)
			{
				_childTriggers[i].SetAttachedZone(this);
			}
		}
	}

	/// <summary>
	/// Returns null when n is at or past the count, for example n = 3 with three triggers.
	/// </summary>
	public CameraZoneTrigger GetTrigger(int n)
	{
		if (n < _childTriggers.Length)
		{
			return _childTriggers[n];
		}
		else
		{
			return null;
		}
	}
	
	private void OnEnable()
	{
		CameraZoneManager.OnZoneChanged += OnZoneChanged;
		// The current zone switched off and on again listens for the kid failing again.
		if (CameraZoneManager.instance != null && CameraZoneManager.instance.GetCurrentZone() == this)
		{
			Kid.OnFail += OnKidFail;
		}
	}
	
	private void OnDisable()
	{
		CameraZoneManager.OnZoneChanged -= OnZoneChanged;
		// Removing a handler that was never added leaves a C# event unchanged, so this runs
		// without checking.
		Kid.OnFail -= OnKidFail;
	}
	
	private void OnZoneChanged(CameraZone zone)
	{
		//Only respond when we are the active zone and the new zone isn't this one.
		if (_isActiveZone && zone != this)
		{
			Kid.OnFail -= OnKidFail;
			_isActiveZone = false;
			SetComplete(true);
			if (disableWhenNotActive)
			{
				// While inactive, the zone hears no OnZoneChanged; if something re-enables it,
				// OnEnable subscribes it again.
				gameObject.SetActive(false);
			}
		}
		else if (zone == this)
		{
			// Kid.OnFail is a static event: removing first keeps a zone entered twice without
			// leaving (or just enabled as the current zone) from resetting twice per fail.
			Kid.OnFail -= OnKidFail;
			Kid.OnFail += OnKidFail;
			_isActiveZone = true;
		}
	}
	
	public Transform GetOrientationTransform()
	{
		return _orientationTransform;
	}

	private void InitializeObjectReferences()
	{
		_interactiveObjects = GetComponentsInChildren<InteractiveObject>();
		_enemies = GetComponentsInChildren<Enemy>();
		_triggeredObjects = GetComponentsInChildren<TriggeredObject>();
	}
	
	private void ResetAllChildren()
	{
		// Enemies are reset on every fail, even after the zone is complete.
		if (_enemies != null)
		{
			for (int i = 0; i < _enemies.Length; i++)
			{
				_enemies[i].ResetObject();
			}
		}
		if (!IsComplete())
		{
			if (_interactiveObjects != null)
			{
				for (int i = 0; i < _interactiveObjects.Length; i++)
				{
					_interactiveObjects[i].ResetObject();
				}
			}
			if (_triggeredObjects != null)
			{
				for (int i = 0; i < _triggeredObjects.Length; i++)
				{
					_triggeredObjects[i].ResetObject();
				}
			}
		}
	}

	private void CalculateZoneBounds()
	{
		Collider[] colliders = GetComponentsInChildren<Collider>();
		Vector3 avgCenter = Vector3.zero;
		for (int i = 0; i < colliders.Length; i++)
		{
			avgCenter += colliders[i].bounds.center;
		}
		avgCenter /= colliders.Length;
		
		// A zero-size box at the average center is grown to cover every collider, including the
		// triggers' BoxColliders. For example, colliders centered at x = 0 and x = 10, each 2
		// wide, give center 5 and bounds from -1 to 11.
		_zoneBounds = new Bounds(avgCenter, Vector3.zero);
		for (int i = 0; i < colliders.Length; i++)
		{
			_zoneBounds.Encapsulate(colliders[i].bounds);
		}
	}

	void SetComplete(bool val)
	{
		_complete = val;
	}
	
	bool IsComplete()
	{
		return _complete;
	}

	public bool HasEnemies()
	{
		// Counts only the Enemy components gathered in Awake.
		return _enemies.Length > 0;
	}

	/// <summary>
	/// Runs only while this zone holds the Kid.OnFail subscription, which it has as the current
	/// zone.
	/// </summary>
	private void OnKidFail()
	{
		ResetAllChildren();
	}
}
