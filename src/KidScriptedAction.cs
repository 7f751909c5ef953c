using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Drives the Kid through a single step: walking to a point or an animation sequence, as
/// CharacterScriptedAction does for an NPC.
/// </summary>
public class KidScriptedAction : ScriptedAction {

	public enum ActionType {
		MoveToPoint,
		PlayAnimationSequence,
	}

	[Serializable]
	public class MoveToPoint {
		public Transform destinationLocation;
	}

	public ActionType actionType;
	public MoveToPoint moveToPoint;
	public CharacterScriptedAction.PlayAnimationSequence playAnimation;

	void Start () {
		if (actionType == ActionType.PlayAnimationSequence) {
			playAnimation.Init ();
		}
	}

	public override IEnumerator PlayAction () {
		yield return new WaitForSeconds (delay);

		switch (actionType) {
			case ActionType.MoveToPoint:
				Kid.instance.Controller.SetDestinationTransform (moveToPoint.destinationLocation, false, 0.2f);
				// Ends once the Kid stands within the arrival radius of the point on the XZ plane.
				while (Vector2.Distance (Kid.instance.transform.position.xz (), moveToPoint.destinationLocation.position.xz ()) >= 0.2f) {
					yield return null;
				}
				break;
			case ActionType.PlayAnimationSequence:
				yield return playAnimation.Play (Kid.instance.Anim.GetAnimator (), KidAnimHashIDs.interruptTrigger);
				break;
		}
	}
	
	/// <summary>
	/// Interrupts the Kid animation and resets the trigger 0.25 s later so it does not linger.
	/// </summary>
	public override void StopAction () {
		Debug.Log ("Action stopped");

		if (actionType == ActionType.PlayAnimationSequence) {
			Kid.instance.Anim.Interrupt ();
		}

		base.StopAction ();
		
		Invoke ("ResetInterruptTrigger", 0.25f);
	}
	
	void ResetInterruptTrigger () {
		Kid.instance.Anim.ResetInterruptTrigger ();
	}
}
