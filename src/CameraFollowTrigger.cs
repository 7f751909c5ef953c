/*
 * When the Kid's object enters this trigger, it sets the follow camera's rooted state to
 * rootCamera.
 */
using UnityEngine;

public class CameraFollowTrigger : MonoBehaviour 
{
	public bool rootCamera;

	void OnTriggerEnter (Collider other)
	{
		if (other.gameObject != Kid.instance.gameObject)
			return;

		ThirdPersonFollowCamera.instance.SetRooted(rootCamera);
	}
}
