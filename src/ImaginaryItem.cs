using UnityEngine;

/// <summary>
/// An item the player holds in the pointer hand once the kid has imagined it. One instance per
/// type is kept by ImaginaryItemsManager.
/// </summary>
public class ImaginaryItem : MonoBehaviour
{
	/// <summary>
	/// Bit flags: ImaginaryItemsManager keeps the spawned types in one mask.
	/// </summary>
	[System.Flags]
	public enum Type
	{
		None = 0,
		Slingshot = 1 << 0,
		Horn = 1 << 1
	}

	public Type itemType;
	[Tooltip("Pose of the item in the hand that holds it.")]
	public Vector3 localPositionOffset;
	public Vector3 localRotationOffset;

	public void ApplyLocalOffsets(Transform parent)
	{
		transform.SetParent(parent, false);
		transform.localPosition = localPositionOffset;
		transform.localEulerAngles = localRotationOffset;
	}

	public virtual void Activate()
	{
		gameObject.SetActive(true);
	}

	public virtual void Deactivate()
	{
		gameObject.SetActive(false);
	}
}
