using UnityEngine;

/// <summary>
/// NoWalkZones contain Trigger colliders that forbid the kid from stepping
/// near them unless he has a torch equipped. The kid will pull away from these
/// zones when colliders are detected near him.
/// </summary>
public class NoWalkZone : MonoBehaviour
{
    [HideInInspector]
    public Transform transform;

	private Collider[] _colliders;
	
	void Awake ()
	{
		transform = GetComponent<Transform>();
		_colliders = GetComponentsInChildren<Collider>();
		for (int i = 0; i < _colliders.Length; i++)
		{
			// Every child collider is forced to be a trigger, so the zone only reports overlap and
			// never blocks movement.
			_colliders[i].isTrigger = true;
		}
	}
	
	void OnTriggerEnter (Collider other)
	{
		if (other.gameObject != Kid.instance.gameObject)
		{
			return;
		}
		
		// The kid backs away unless a torch is the equipped item; having no item at all also makes
		// him back away.
		if (Kid.instance.HasEquippedItem())
		{
			if (Kid.instance.GetEquippedItem().type != global::Item.Types.Torch)
			{
				StartCoroutine(Kid.instance.BackAway());
			}
		}
		else
		{
			StartCoroutine(Kid.instance.BackAway());
		}
	}
}
