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
				Animator animator = Kid.instance.Anim.GetAnimator ();
				for (int i = 0; i < playAnimation.animations.Length; i++) {
					animator.CrossFade (playAnimation.animations [i].stateHash, playAnimation.animations [i].playInstantly ? 0.1f : 0.25f, 0);

					// As for an NPC: the clip info is read once the crossfade has started.
					yield return new WaitForSeconds (0.25f);
					AnimatorClipInfo[] clipInfos = animator.GetCurrentAnimatorClipInfo (0);
					if (clipInfos.Length == 0) {
						clipInfos = animator.GetNextAnimatorClipInfo (0);
					}

					if (playAnimation.animations [i].loop) {
						if (playAnimation.animations [i].loopDuration > 0) {
							yield return new WaitForSeconds (playAnimation.animations [i].loopDuration);
							Kid.instance.Anim.Interrupt ();
						} else {
							// Loops until the group is stopped.
							while (true) {
								yield return null;
							}
						}
					} else {
						yield return new WaitForSeconds (clipInfos [0].clip.length - 0.4f);
					}
				}

				yield return null;
				Kid.instance.Anim.ResetInterruptTrigger ();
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
