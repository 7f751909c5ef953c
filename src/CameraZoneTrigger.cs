/*
 * A trigger box at one side of a passage between two camera zones, paired with a trigger on the
 * other side. The owning CameraZone links itself in through SetAttachedZone during its own Awake.
 * Awake builds a ZoneDefinition from this trigger and its pair. The destination zone is the pair's
 * zone, the teleport point is the pair's exit point, and the entrance point is the pair's entrance
 * point. When the Kid enters, the definition is passed to CameraZoneManager; when the Kid leaves,
 * this trigger is passed. Editor gizmos draw the box, the link to the pair and a line preview
 * built from the zone's height and distance.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class CameraZoneTrigger : MonoBehaviour {

	[System.Serializable]
	public class ZoneDefinition
	{
		public CameraZone newCameraZone;
		public CameraZoneTrigger pairedTrigger;
		public Transform exitPoint;
		public Transform teleportPoint;
		public Transform entrancePoint;
	}
	
	[HideInInspector]
	public new Transform transform;
	
	[Tooltip("The zone trigger on the other side that we should go to.")]
	public CameraZoneTrigger pairedZoneTrigger;
	
	[Tooltip("The point that the kid runs to when they exit the zone.")]
	public Transform entrancePoint;
	[Tooltip("The point that the kid runs to when they come from the other side of the zone.")]
	public Transform exitPoint;
	
	private ZoneDefinition _zoneDefs;
	private CameraZone _cameraZone;

	private void Awake()
	{
		// Forced into trigger mode so the Kid passes through and raises OnTriggerEnter and
		// OnTriggerExit instead of colliding.
		GetComponent<Collider>().isTrigger = true;
		transform = GetComponent<Transform>();

		_zoneDefs = new ZoneDefinition();
		// Reads the paired trigger's zone. That zone is set by the paired CameraZone's Awake, so
		// it is null if that Awake has not run yet; OnTriggerEnter reads it again.
		_zoneDefs.newCameraZone = pairedZoneTrigger.GetCameraZone();
		_zoneDefs.pairedTrigger = pairedZoneTrigger;
		// Only exitPoint comes from this trigger. The entrance and teleport points come from the
		// pair, so the definition describes arriving on the far side.
		_zoneDefs.exitPoint = exitPoint;
		_zoneDefs.entrancePoint = pairedZoneTrigger.entrancePoint;
		_zoneDefs.teleportPoint = pairedZoneTrigger.exitPoint;
	}

	public void SetAttachedZone(CameraZone zone)
	{
		_cameraZone = zone;
	}

	public CameraZone GetCameraZone()
	{
		return _cameraZone;
	}
	
	private void OnTriggerEnter(Collider collider)
	{
		// Only the Kid singleton's GameObject counts; every other collider is ignored.
		if (collider.gameObject == Kid.instance.gameObject)
		{
			_zoneDefs.newCameraZone = pairedZoneTrigger.GetCameraZone();
			CameraZoneManager.instance.OnZoneTriggerEntered(_zoneDefs);
		}
	}

	private void OnTriggerExit(Collider collider)
	{
		if (collider.gameObject == Kid.instance.gameObject)
		{
			CameraZoneManager.instance.OnZoneTriggerExited(this);
		}
	}

	private void OnDrawGizmos()
	{
		Transform t = GetComponent<Transform>();
		// DrawIcon looks up this image by name in the project's Gizmos folder.
		Gizmos.DrawIcon(t.position, "cameraZoneTriggerGizmo.png");
		// With the local-to-world matrix, the collider's local center and size draw with the
		// object's rotation and scale.
		Gizmos.matrix = t.localToWorldMatrix;
		BoxCollider col = GetComponent<BoxCollider>();
		Gizmos.color = new Color(1.0f, 0.5f, 0.0f);
		Gizmos.DrawWireCube(col.center, col.size);
	}

	public void OnDrawGizmosSelected()
	{
		Transform t = GetComponent<Transform>();
		Gizmos.color = new Color(1.0f, 0.5f, 0.0f);
		if (pairedZoneTrigger == null)
		{
			// Logged on every selected-gizmo redraw while no pair is set.
			Debug.LogWarning("Warning: CameraZoneTrigger " + gameObject.name + " has no paired zone trigger. You must pair a zone trigger so it knows which trigger to exit from.");
		}
		else
		{
			Gizmos.DrawLine(t.position, 
			                pairedZoneTrigger.GetComponent<Transform>().position);
		}

		if (entrancePoint != null)
		{
			// Found through the hierarchy because SetAttachedZone only runs in play mode.
			CameraZone myZone = GetComponentInParent<CameraZone>();
			if (myZone != null)
			{
				Transform zoneTransform = myZone.transform;
				
				//Get the orientation transform line if necessary
				if (myZone.zoneOrientationTransform != null)
				{
					zoneTransform = myZone.zoneOrientationTransform;
				}
				
				//Draw the orientation line
				Vector3 directionLine = entrancePoint.position - (zoneTransform.forward * myZone.distance);
				Vector3 drawLine = new Vector3(entrancePoint.position.x,
				                               entrancePoint.position.y + myZone.height,
				                               entrancePoint.position.z);
				directionLine = new Vector3(directionLine.x,
				                            directionLine.y + myZone.height,
				                            directionLine.z);
				
				Gizmos.color = Color.blue;
				Gizmos.DrawLine(entrancePoint.position, drawLine);
				Gizmos.DrawLine(directionLine, drawLine);
				Gizmos.DrawIcon(directionLine, "cameraZoneGizmo-01.png");
			}
		}
		
		Gizmos.color = new Color(1.0f, 0.5f, 0.0f, 0.5f);
		BoxCollider col = GetComponent<BoxCollider>();
		Gizmos.matrix = t.localToWorldMatrix;
		Gizmos.DrawCube(col.center, col.size);
	}
}
