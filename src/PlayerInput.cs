using UnityEngine;
using PrineVia;

/// <summary>
/// The player's pointer controller in the scene: its transform is where the reticle ray starts.
/// Each frame it turns the controller's main (click) button into ReticleManager clicks and the
/// app button into pause toggles.
/// </summary>
public class PlayerInput : MonoBehaviour
{
	public static PlayerInput instance;

	private bool _hasControl = true;
	private bool _canPause = true;

	private void Awake()
	{
		instance = this;
	}

	private void Update()
	{
		// Menu scenes have no ReticleManager or PauseMenu; their UI reads the controller itself.
		// A press only counts while the player has control and the kid's item is not imagined: from
		// the kid holding it out until the player puts it away, the item takes the click. The release
		// is always passed on: ReticleManager.OnClickUp handles a release without control itself.
		if (ReticleManager.instance != null)
		{
			if (TBDaydreamController.GetButtonDown(TBAVRInputType.ClickButton) && _hasControl
				&& !(Kid.instance.HasEquippedItem() && Kid.instance.GetEquippedItem().IsImaginary()))
			{
				ReticleManager.instance.OnClickDown();
			}
			if (TBDaydreamController.GetButtonUp(TBAVRInputType.ClickButton))
			{
				ReticleManager.instance.OnClickUp();
			}
		}
		if (TBDaydreamController.GetButtonDown(TBAVRInputType.AppButton) && _canPause && PauseMenu.instance != null)
		{
			PauseMenu.instance.TogglePause();
		}
	}

	public bool HasControl()
	{
		return _hasControl;
	}

	public void SetHasControl(bool val)
	{
		_hasControl = val;
	}

	public void SetCanPause(bool val)
	{
		_canPause = val;
	}

	public bool IsPressingMainButton()
	{
		return TBDaydreamController.GetButton(TBAVRInputType.ClickButton);
	}
}
