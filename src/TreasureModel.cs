using UnityEngine;
using DG.Tweening;

/// <summary>
/// The model of a treasure, in a low-res form (the level pickup) and a hi-res form (the
/// treasure viewer).
/// </summary>
public class TreasureModel : MonoBehaviour
{
	public TreasureRoster.TreasureType treasureType;
	public GameObject lowResModel;
	public GameObject hiResModel;
	[Tooltip("Local angles of the low-res model when shown to the player.")]
	public Vector3 presentationAngle;

	private bool _transitioning;

	/// <summary>
	/// Shows the form asked for and hides the other; calling it again just switches.
	/// </summary>
	public void Initialize(bool hiRes)
	{
		if (lowResModel != null)
		{
			lowResModel.SetActive(!hiRes);
		}
		if (hiResModel != null)
		{
			hiResModel.SetActive(hiRes);
		}
	}

	/// <summary>
	/// Moves the model to a local pose under a new parent; it is transitioning until it arrives.
	/// </summary>
	public void TransitionTo(Transform parent, float duration)
	{
		transform.SetParent(parent, true);
		transform.DOKill();
		_transitioning = true;
		transform.DOLocalRotate(Vector3.zero, duration);
		transform.DOLocalMove(Vector3.zero, duration).OnComplete(() => { _transitioning = false; });
	}

	public bool IsTransitioning()
	{
		return _transitioning;
	}
}
