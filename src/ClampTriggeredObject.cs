/*
 * Drives a clamp that closes its arm objects, waits, grabs riders in range and holds them until
 * the next Clamp call opens it again. Clamp picks the forward or reverse loop from
 * _carryingObject. The forward loop sets that flag from HasRiders after the grab, and the reverse
 * loop clears it. Both loops lock every trigger in triggers while they run and unlock them at the
 * end, so input can't restart the clamp mid-motion. A forward pass that catches nothing reverses
 * on its own.
 */
using UnityEngine;
using System.Collections;

public class ClampTriggeredObject : TriggeredObject {
	
	public TriggeredObject[] clampArms;
	
	public float forwardClampTime = 1f;
	
	public float reverseClampTime = 1f;
	
	public KidInteractiveObject[] triggers;
	
	[Tooltip("This can be null.")]
	public Condition conditionForGrabbingRiders;
	
	private bool _carryingObject;
	
	/// <summary>
	/// Built once in Awake, so changing forwardClampTime or reverseClampTime afterwards does not
	/// change the waits.
	/// </summary>
	private WaitForSeconds _forwardWait;
	private WaitForSeconds _reverseWait;
	
	protected override void Awake () {
		base.Awake ();
		
		_forwardWait = new WaitForSeconds(forwardClampTime);
		_reverseWait = new WaitForSeconds(reverseClampTime);
	}
	
	public void Clamp (float delay) {
		if (_carryingObject) {
			PlayReverse(delay);
		}
		else {
			PlayForward(delay);
		}
	}
	
	protected override IEnumerator PlayForwardLoop () {
		SetCanInteractWithTriggers(false);
		
		MoveClampArms(true);
		
		yield return _forwardWait;
		
		// Without a condition the plain grab runs; with one, the grab goes through
		// GrabRidersConditionally instead.
		if (conditionForGrabbingRiders == null) {
			GrabRiders();
		}
		else {
			GrabRidersConditionally(conditionForGrabbingRiders);
		}
		
		_carryingObject = HasRiders();
		
		SetCanInteractWithTriggers(true);
		
		// Nothing was caught, so the clamp opens again without waiting for another Clamp call.
		if (!_carryingObject) {
			PlayReverse();
		}
	}
	
	protected override IEnumerator PlayReverseLoop () {
		SetCanInteractWithTriggers(false);
		
		MoveClampArms(false);
		
		// Riders are let go as the arms start opening, not after reverseClampTime has passed.
		ReleaseRiders();
		
		_carryingObject = false;
		
		yield return _reverseWait;
		
		SetCanInteractWithTriggers(true);
	}
	
	public override void ResetObject () {
		base.ResetObject ();
		
		// A loop stopped mid-play leaves the triggers locked.
		SetCanInteractWithTriggers(true);
	}
	
	private void MoveClampArms (bool forward) {
		for (int i = 0; i < clampArms.Length; i++) {
			if (forward) {
				clampArms[i].PlayForward();
			}
			else {
				clampArms[i].PlayReverse();
			}
		}
	}
	
	private void SetCanInteractWithTriggers (bool val) {
		for (int i = 0; i < triggers.Length; i++) {
			triggers[i].SetCanBeSelected(val);
		}
	}
	
	void OnDrawGizmosSelected () {
		if (Application.isPlaying) {
			if (acceptsRiders && drawRiderGizmo) {
				Gizmos.color = new Color(1f, 0.5f, 0f);
				if (overrideSearchCenter && riderSearchCenterTransform != null) {
					Gizmos.DrawWireSphere(riderSearchCenterTransform.position + riderSearchCenterTransform.TransformDirection(riderLocalSearchCenter), riderSearchRadius);
				}
				else {
					Gizmos.DrawWireSphere(transform.position + transform.TransformDirection(riderLocalSearchCenter), riderSearchRadius);
				}
			}
		}
		else {
			Transform transform = GetComponent<Transform>();
			
			if (acceptsRiders && drawRiderGizmo) {
				Gizmos.color = new Color(1f, 0.5f, 0f);
				if (overrideSearchCenter && riderSearchCenterTransform != null) {
					Gizmos.DrawWireSphere(riderSearchCenterTransform.position + riderSearchCenterTransform.TransformDirection(riderLocalSearchCenter), riderSearchRadius);
				}
				else {
					Gizmos.DrawWireSphere(transform.position + transform.TransformDirection(riderLocalSearchCenter), riderSearchRadius);
				}
			}
		}
		
	}
}
