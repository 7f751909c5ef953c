/*
 * Lets a scene object turn the kid's attention, through Kid.instance.Controller, toward itself or
 * a given transform, with or without a reaction. Timed variants first stop this component's
 * earlier timers, so only the latest runs. The reaction variant waits 0.25 s before setting the
 * target. When time is up, the target is cleared only if the kid still attends to this object, so
 * a newer target set elsewhere survives.
 */
using UnityEngine;
using System.Collections;

public class KidAttentionTarget : MonoBehaviour {

	/// <summary>
	/// Seconds used by every DefaultDuration variant.
	/// </summary>
	float _defaultAttentionDuration = 3f;

	public void SetAttentionTargetWithReaction(Transform t) {
		Kid.instance.Controller.SetAttentionTargetWithReaction(t, true, true);
	}
	public void SetThisAsAttentionTargetWithReaction() {
		Kid.instance.Controller.SetAttentionTargetWithReaction(transform, true, true);
	}
	public void SetThisAsAttentionTargetForDefaultDurationWithReaction() {
		StopAllCoroutines();
		StartCoroutine(SetAsAttentionTargetForDurationWithReactionRoutine(transform, _defaultAttentionDuration, true));
	}
	public void SetThisAsAttentionTargetForDurationWithReaction(float duration) {
		StopAllCoroutines();
		StartCoroutine(SetAsAttentionTargetForDurationWithReactionRoutine(transform, duration, true));
	}

	/// <summary>
	/// From the call to a possible clearing takes 0.25 plus duration seconds, for example 3.25 with
	/// the default.
	/// </summary>
	IEnumerator SetAsAttentionTargetForDurationWithReactionRoutine(Transform target, float duration, bool rotateTowardTarget = true, bool ignorePrevious = true) {
		yield return new WaitForSeconds(0.25f);
		Kid.instance.Controller.SetAttentionTargetWithReaction(target, rotateTowardTarget, ignorePrevious);
		yield return new WaitForSeconds(duration);
		// Compares against this object's transform, not the target argument. The clearing step is
		// skipped while any other transform is the attention target.
		if(Kid.instance.Controller.GetAttentionTarget() == this.transform) {
			Kid.instance.Controller.SetAttentionTarget(null, true, true);
		}
	}

	public void ClearAttentionTarget() {
		// Leaves any other object's attention target in place.
		if(Kid.instance.Controller.GetAttentionTarget() == transform) {
			Kid.instance.Controller.SetAttentionTarget(null, true, true);
		}
	}

	public void SetAttentionTarget(Transform t) {
		Kid.instance.Controller.SetAttentionTarget(t, true, true);
	}
	public void SetThisAsAttentionTarget() {
		Kid.instance.Controller.SetAttentionTarget(transform, true, true);
	}
	public void SetThisAsAttentionTargetNoTurn() {
		Kid.instance.Controller.SetAttentionTarget(transform, false, true);
	}
	public void SetThisAsAttentionTargetForDefaultDuration() {
		StopAllCoroutines();
		StartCoroutine(SetAsAttentionTargetForDurationRoutine(transform, _defaultAttentionDuration, true));
	}
	public void SetThisAsAttentionTargetForDefaultDurationNoTurn() {
		StopAllCoroutines();
		StartCoroutine(SetAsAttentionTargetForDurationRoutine(transform, _defaultAttentionDuration, false));
	}
	public void SetThisAsAttentionTargetForDuration(float duration) {
		StopAllCoroutines();
		StartCoroutine(SetAsAttentionTargetForDurationRoutine(transform, duration, true));
	}
	public void SetThisAsAttentionTargetForDurationNoRotate(float duration) {
		StopAllCoroutines();
		StartCoroutine(SetAsAttentionTargetForDurationRoutine(transform, duration, false));
	}
	IEnumerator SetAsAttentionTargetForDurationRoutine(Transform target, float duration, bool rotateTowardTarget = true, bool ignorePrevious = true) {
		Kid.instance.Controller.SetAttentionTarget(target, rotateTowardTarget, ignorePrevious);
		yield return new WaitForSeconds(duration);
		if(Kid.instance.Controller.GetAttentionTarget() == this.transform) {
			Kid.instance.Controller.SetAttentionTarget(null, true, true);
		}
	}
}
