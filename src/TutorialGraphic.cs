using UnityEngine;

/// <summary>
/// A picture shown with a tutorial message (the controller, the hand). It sits hidden until the
/// message places it on one of its anchors.
/// </summary>
public abstract class TutorialGraphic : MonoBehaviour
{
	protected virtual void Awake()
	{
		gameObject.SetActive(false);
	}

	public virtual void Show(Transform anchor)
	{
		transform.SetParent(anchor, false);
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		gameObject.SetActive(true);
	}

	public virtual void Hide()
	{
		gameObject.SetActive(false);
	}
}
