using UnityEngine;

/*
 * Storage for bone transforms that an item can be attached to.
*/

public class BoneReferences : MonoBehaviour {

	/// <summary>
	/// Items are parented to one of these transforms; any left unassigned is null.
	/// </summary>
	public Transform leftHand;
	public Transform rightHand;
	public Transform head;
	public Transform hips;
}
