using UnityEngine;
using System;
using System.Collections;

public class KidScriptedAction : ScriptedAction {

	public enum ActionType {
		MoveToPoint,
		PlayAnimationSequence,
	}

	public ActionType actionType;

	/// <summary>
	/// The action carries no target or animation of its own, so it only takes up its delay in the
	/// group; the Kid is moved or animated by the scene while it plays.
	/// </summary>
	public override IEnumerator PlayAction () {
		yield return new WaitForSeconds (delay);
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
