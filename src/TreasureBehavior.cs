using UnityEngine;
using PrineVia;

/// <summary>
/// What a treasure does in the viewer while it is the selected one (enabled): it reacts to the
/// controller's click button.
/// </summary>
public abstract class TreasureBehavior : MonoBehaviour
{
	protected virtual void OnEnable()
	{
		TBDaydreamController.OnClickButtonDown += OnButtonDown;
		TBDaydreamController.OnClickButtonUp += OnButtonUp;
	}

	protected virtual void OnDisable()
	{
		TBDaydreamController.OnClickButtonDown -= OnButtonDown;
		TBDaydreamController.OnClickButtonUp -= OnButtonUp;
	}

	protected virtual void OnButtonDown()
	{
	}

	protected virtual void OnButtonUp()
	{
	}
}
