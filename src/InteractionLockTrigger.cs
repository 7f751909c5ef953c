/*
 * Makes targetObject unselectable while the kid's own collider is inside this trigger volume, and
 * selectable again when it leaves; other colliders are ignored.
 */
using UnityEngine;

public class InteractionLockTrigger : MonoBehaviour {

	public InteractiveObject targetObject;
	
    void OnTriggerEnter(Collider collider)
    {
		if(collider.gameObject == Kid.instance.gameObject)
		{
			targetObject.SetCanBeSelected(false);
			Debug.Log(targetObject.name + " locked");
		}
    }
    void OnTriggerExit(Collider collider)
    {
		if(collider.gameObject == Kid.instance.gameObject)
		{
			targetObject.SetCanBeSelected(true);		
			Debug.Log(targetObject.name + " unlocked");
		}
	}

}
