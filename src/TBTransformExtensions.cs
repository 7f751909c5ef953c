using UnityEngine;

public static class TBTransformExtensions {
	/// <summary>
	/// Parents child under parent with a zeroed local position and rotation and a unit scale.
	/// </summary>
	public static void MakeZeroedChildOf(this Transform child, Transform parent) {
		child.SetParent(parent, false);
		child.localPosition = Vector3.zero;
		child.localRotation = Quaternion.identity;
		child.localScale = Vector3.one;
	}

	/// <summary>
	/// Billboards t: its forward points from the player's head through t, so its front faces the
	/// player.
	/// </summary>
	public static void FaceCamera(this Transform t) {
		t.rotation = Quaternion.LookRotation(t.position - PrineVia.TBCameraRig.instance.GetTBCenter().position);
	}
}
