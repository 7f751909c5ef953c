using UnityEngine;
using System;

public class KidScriptedAction : ScriptedAction {

	public enum ActionType {
		MoveToPoint,
		PlayAnimationSequence,
	}

	public ActionType actionType;
	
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
