/*
 * Overrides parenting so a held object snaps to the hand's origin while the tracked controller
 * model is hidden, and restores the model on detach.
 */
using UnityEngine;

public class TBSwapGrabbyHand : PrineVia.TBGrabbyHand 
{
	//--- Class Methods ---//
	public override void ParentTouchyTransform(bool on)
	{
		if (on)
		{
			_trackedController.ToggleTrackedModel(false, false);
			_touchyTransform.parent = transform;
			_touchyTransform.localPosition = Vector3.zero;
		}
		else
		{
			_trackedController.ToggleTrackedModel(true, false);
			_touchyTransform.parent = null;
		}
	}
}
