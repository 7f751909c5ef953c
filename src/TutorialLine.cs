using UnityEngine;

/// <summary>
/// Draws a line from the tutorial bubble to what it talks about, following both as they move.
/// </summary>
public class TutorialLine : MonoBehaviour
{
	public static TutorialLine instance;

	public LineRenderer line;
	[Tooltip("Marker placed on the line's target end.")]
	public Transform endMarker;

	private Transform _target;

	void Awake()
	{
		instance = this;
		line.positionCount = 2;
		HideLine();
	}

	/// <summary>
	/// showEndMarker is off for targets that already mark themselves, such as the reticle.
	/// </summary>
	public void DrawLine(Transform target, bool showEndMarker = true)
	{
		_target = target;
		line.enabled = true;
		endMarker.gameObject.SetActive(showEndMarker);
		UpdateLine();
	}

	public void HideLine()
	{
		_target = null;
		line.enabled = false;
		endMarker.gameObject.SetActive(false);
	}

	void LateUpdate()
	{
		if (_target != null)
		{
			UpdateLine();
		}
	}

	void UpdateLine()
	{
		line.SetPosition(0, TutorialMessage.instance.transform.position);
		line.SetPosition(1, _target.position);
		endMarker.position = _target.position;
	}
}
