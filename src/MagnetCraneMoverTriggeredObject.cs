/*
 * Runs a crane magnet that moves along its movement axis, grabs riders with a sphere overlap and
 * drops them again. With autoMagnetize, each PlayForward alternates. If the magnet is carrying, it
 * drops the load; otherwise it sphere-casts along the axis so the arm stops where something lies,
 * turns the magnet effects on and starts the move. CompleteReverse sets _carryingObject from
 * HasRiders and switches the magnet off when nothing is held. Without autoMagnetize, Magnetize is
 * called from outside. _startPos and _endPos are in the parent's local space.
 */
using UnityEngine;
using System.Collections.Generic;

using DarkTonic.MasterAudio;

using PrineVia;
	
public class MagnetCraneMoverTriggeredObject : MoverTriggeredObject {
	
	/// <summary>
	/// Released through UnpushButtons, either at once in CompleteReverse or 1.6 seconds after the
	/// magnet is switched off.
	/// </summary>
	public KidButton[] craneButtons;
	
	public ParticleSystem magnetParticles;
	
	/// <summary>
	/// Read only in PlayReverse, and only when autoMagnetize is also set.
	/// </summary>
	[Tooltip("If set to true, the arm will stay down if it encounters a rider that's set to canRide == false")]
	public bool keepTrackOfPotentialRiders;
	
	/// <summary>
	/// Also decides what shows the particles: PlayForward when true, Magnetize(true) when false.
	/// </summary>
	public bool autoMagnetize = true;
	/// <summary>
	/// Mask, radius, length and local offset of the sphere cast that PlayForward uses to find where
	/// the arm should stop.
	/// </summary>
	public LayerMask spherecastMask;
	public float spherecastRadius = 1f;
	public float spherecastMaxLength = 1f;
	public Vector3 spherecastOffset = Vector3.zero;
	
	public ObjectEvent OnMagnetizeActionCompleteAny;
	public ObjectEvent OnCraneButtonsAvailable; 
	
	private RaycastHit _hit;
	
	/// <summary>
	/// Set from HasRiders in CompleteReverse and cleared when the magnet is switched off;
	/// PlayForward branches on it.
	/// </summary>
	private bool _carryingObject;
	
	/// <summary>
	/// Riders found in range whose canRide was false at grab time; PlayReverse clears it before it
	/// regrabs, and ReleaseRiders clears it too.
	/// </summary>
	private List<Rider> _potentialRiders = new List<Rider>();
	
	/// <summary>
	/// Handle to the looping magnet sound, kept so that switching off can stop it; it may be null
	/// if the sound didn't play.
	/// </summary>
	private PlaySoundResult _magnetSoundLoop;
	
	public void Magnetize (bool val) {
		if (val) {
			GrabRiders();
			
			if (!autoMagnetize) {
				magnetParticles.gameObject.SetActive(true);
			}
			
		}
		else {
			magnetParticles.gameObject.SetActive(false);
			
			// Checked before ReleaseRiders and before the flag is cleared, so the drop sound plays
			// only when something was held.
			if (_carryingObject) {
				MasterAudio.PlaySound3DAtTransform("car_released", transform);
			}
			
			ReleaseRiders();
			
			if (_magnetSoundLoop != null) {
				_magnetSoundLoop.ActingVariation.Stop();
			}
			
			MasterAudio.PlaySound3DAtTransform("junkyard_crane_magnet_stop", transform);
			
			Invoke("UnpushButtons", 1.6f);
			
			_carryingObject = false;
		}
	}
	
	void UnpushButtons () {
		if (craneButtons != null) {
			for (int i = 0; i < craneButtons.Length; i++) {
				craneButtons[i].ManuallyPushButton(false);
			}
		}
		
		if (OnCraneButtonsAvailable != null) {
			OnCraneButtonsAvailable.Invoke();
		}
	}
	
	public void MagnetizeTrueConditionally (Condition c) {
		if (c.IsMet()) {
			Magnetize(true);
		}
	}
	
	public void MagnetizeFalseConditionally (Condition c) {
		if (c.IsMet()) {
			Magnetize(false);
		}
	}

	public override void PlayForward (float delay = 0f) {
		if (autoMagnetize) {
			// turn magnet off
			if (_carryingObject) {
				Magnetize(false);
				
				if (OnMagnetizeActionCompleteAny != null) {
					OnMagnetizeActionCompleteAny.Invoke();
				}
			}
			// turn magnet on and move until it's going to hit something
			else {
				if (Physics.SphereCast(transform.position + transform.TransformDirection(spherecastOffset), spherecastRadius, movementParameters.GetMovementAxis(), out _hit, spherecastMaxLength, spherecastMask)) {
					
					
					// Only the part of the hit along the axis counts. With the axis pointing down
					// and the hit 0.3 to the side and 2.5 below, the projection has length 2.5, so
					// the end point is 2.5 straight down from the current position. That point is
					// then stored in parent space.
					Vector3 distanceToObject = _hit.point;
					distanceToObject = distanceToObject-transform.position;
					distanceToObject = Vector3.Project(distanceToObject, movementParameters.GetMovementAxis());
					
					float distance = distanceToObject.magnitude;
					distanceToObject = transform.position + (movementParameters.GetMovementAxis() * distance);
					
					_endPos = transform.parent.InverseTransformPoint(distanceToObject);
				}
				// if nothing is there, just move the entire distance
				else {


					// No hit, so the arm travels the full distanceLimit from its start position.
					_endPos = _startPos + movementParameters.GetMovementAxis() * movementParameters.distanceLimit;
				}
				
				magnetParticles.gameObject.SetActive(true);

				MasterAudio.PlaySound3DAtTransform("junkyard_crane_magnet_start", transform);
				// The loop starts at volume 0 and fades up to full volume.
				_magnetSoundLoop = MasterAudio.PlaySound3DFollowTransform("junkyard_crane_magnet_loop", transform, 0f);
				
				if (_magnetSoundLoop != null) _magnetSoundLoop.ActingVariation.FadeToVolume(1f, 1f);

				base.PlayForward(delay);
			}
		}
		else {
			// When carrying in manual mode, the move uses whatever _endPos was last set.
			if (_carryingObject) {
				base.PlayForward(delay);
			}
			// move until it's going to hit something
			else {
				if (Physics.SphereCast(transform.position, spherecastRadius, movementParameters.GetMovementAxis(), out _hit, spherecastMaxLength, spherecastMask)) {
					
					
					Vector3 distanceToObject = _hit.point;
					distanceToObject = distanceToObject-transform.position;
					distanceToObject = Vector3.Project(distanceToObject, movementParameters.GetMovementAxis());
					
					float distance = distanceToObject.magnitude;
					distanceToObject = transform.position + (movementParameters.GetMovementAxis() * distance);
					
					_endPos = transform.parent.InverseTransformPoint(distanceToObject);
				}
				// if nothing is there, just move the entire distance
				else {
					


					_endPos = _startPos+movementParameters.GetMovementAxis() * movementParameters.distanceLimit;
				}
				base.PlayForward(delay);
			}
		}
	}
	
	public override void PlayReverse (float delay = 0f) {
		if (autoMagnetize && keepTrackOfPotentialRiders) {
			_potentialRiders.Clear();
			GrabRiders();
			
			// The regrab refills _potentialRiders and also attaches any rider that can ride. If
			// any potential rider still can't ride, the arm stays down. This is the only case in
			// which reverse is skipped.
			if (_potentialRiders.Count > 0) {
				bool allCanRide = true;
				
				for (int i = 0; i < _potentialRiders.Count; i++) {
					allCanRide = allCanRide && _potentialRiders[i].canRide;
				}
				
				if (allCanRide) {
					base.PlayReverse(delay);
				}
			}
			else {
				base.PlayReverse(delay);
			}
		}
		else {
				base.PlayReverse(delay);
		}
	}
	
	protected override void CompleteReverse () {
		base.CompleteReverse();
		
		// Buttons are released at once here; if the magnet is also switched off below,
		// UnpushButtons runs again 1.6 seconds later.
		UnpushButtons();
		
		_carryingObject = HasRiders();
		
		if (!_carryingObject) {
			Magnetize(false);
		}
		
		if (OnMagnetizeActionCompleteAny != null) {
				OnMagnetizeActionCompleteAny.Invoke();
			}
	}
	
	/// <summary>
	/// Collects colliders in the search sphere and keeps only those with a rigidbody other than
	/// this object's. With riderOnlySearchTop set, it also keeps only those whose rigidbody sits at
	/// or above the search center's height. Riders that can ride are attached to this transform,
	/// and the rest go to _potentialRiders, where a rider with several colliders can appear more
	/// than once. _riders.Contains stops a rider from being attached twice.
	/// </summary>
	public override void GrabRiders () {
		if (overrideSearchCenter && riderSearchCenterTransform != null) {
			_nearbyColliders = Physics.OverlapSphere(riderSearchCenterTransform.position + riderSearchCenterTransform.TransformDirection(riderLocalSearchCenter), riderSearchRadius);
		}
		else {
			_nearbyColliders = Physics.OverlapSphere(transform.position + transform.TransformDirection(riderLocalSearchCenter), riderSearchRadius);
			
			Debug.DrawRay(transform.position + transform.TransformDirection(riderLocalSearchCenter), Vector3.up, Color.red, 10f);
		}
		
		if (_nearbyColliders == null) {
			return;
		}
		
		if (_nearbyColliders.Length > 0) {
			for (int i = 0; i < _nearbyColliders.Length; i++) {
				if (_nearbyColliders[i].attachedRigidbody != null && _nearbyColliders[i].attachedRigidbody.gameObject != gameObject) {
					if (overrideSearchCenter && riderSearchCenterTransform != null) {
						if ((riderOnlySearchTop && _nearbyColliders[i].attachedRigidbody.transform.position.y >= riderSearchCenterTransform.position.y + riderSearchCenterTransform.TransformDirection(riderLocalSearchCenter).y) || riderOnlySearchTop == false) {
							Rider rider = _nearbyColliders[i].attachedRigidbody.GetComponent<Rider>();
							
							if (rider != null && !_riders.Contains(rider)) {
								if (rider.canRide) {
									_riders.Add(rider);
									rider.Ride(transform);	
								}
								else {
									_potentialRiders.Add(rider);
								}
							}
						}
					}
					else {
						if (!riderOnlySearchTop || (riderOnlySearchTop && _nearbyColliders[i].attachedRigidbody.transform.position.y >= transform.position.y + transform.TransformDirection(riderLocalSearchCenter).y )) {
							Rider rider = _nearbyColliders[i].attachedRigidbody.GetComponent<Rider>();
							if (rider != null && !_riders.Contains(rider)) {
								if (rider.canRide) {
									_riders.Add(rider);
									rider.Ride(transform);	
								}
								else {
									_potentialRiders.Add(rider);
								}
							}
						}
					}
				}
			}
			
			// The count includes riders held from earlier grabs, so the grab sound plays whenever
			// anything is held after the scan.
			if (_riders.Count > 0) {
					MasterAudio.PlaySound3DAtTransform("car_grabbed", transform);
				}
		}
	}
	
	public override void ReleaseRiders () {
		base.ReleaseRiders();
		
		_potentialRiders.Clear();
	}
	
	void OnDrawGizmosSelected () {
		// In play mode the gizmo shows the actual start and end points converted from parent
		// space. In edit mode it shows the probe along -up and the full travel from the current
		// position.
		if(Application.isPlaying) {
			Gizmos.color = Color.green;
			
			Vector3 startPos = transform.parent.TransformPoint(_startPos);
			Vector3 endPos = transform.parent.TransformPoint(_endPos);
			
			Gizmos.DrawLine(startPos, endPos);
			Gizmos.color = Color.yellow;
			Gizmos.DrawSphere(startPos, 0.2f);
			Gizmos.DrawSphere(endPos, 0.2f);
			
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
			if (movementParameters == null) {
				return;
			}
			
			Transform transform = GetComponent<Transform>();
			
			Gizmos.color = Color.white;
			
			Vector3 pos = transform.position + transform.TransformDirection(spherecastOffset);
			Gizmos.DrawWireSphere(pos, spherecastRadius);
			
			Gizmos.DrawRay(pos, -transform.up * spherecastMaxLength);
			Gizmos.DrawWireSphere(pos - transform.up * spherecastMaxLength, spherecastRadius);
			
			Vector3 endPos = transform.position + transform.GetAxisDirection(movementParameters.movementAxis, movementParameters.movementSpace) * movementParameters.distanceLimit;
			
			Gizmos.color = Color.green;
			Gizmos.DrawLine(transform.position, endPos);
			Gizmos.color = Color.yellow;
			Gizmos.DrawSphere(transform.position, 0.25f);
			Gizmos.DrawSphere(endPos, 0.25f);
			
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
	
	/// <summary>
	/// Inspector helper that logs how far below the object a sphere cast from its position hits,
	/// measured along -up.
	/// </summary>
	[EasyEditor.Inspector]
	public void CheckDistanceToObject () {
		RaycastHit hit;
		
		Transform transform = GetComponent<Transform>();
		
		if (Physics.SphereCast(transform.position, spherecastRadius, -transform.up, out hit, spherecastMaxLength)) {
			Vector3 distanceToObject = hit.point;
			distanceToObject = distanceToObject-transform.position;
			float distance = Vector3.Project(distanceToObject, -transform.up).magnitude;
			Debug.Log ("Distance to object: " + distance);
		}
		else {
			Debug.Log ("No objects hit by spherecast");
		}
	}
}
