/*
 * Lets a tracked hand pick up and throw physics objects. Each frame, Update scans a sphere around
 * the hand for colliders on the grabby layers, highlights the nearest one, hooks it when the grab
 * button goes down, and lets go when the button comes up. A grab hands control to the object's
 * TBTouchyObject if it has one. Otherwise a FixedJoint that breaks under load ties the object's
 * rigidbody to the hand's kinematic attach point. A default release gives the object the hand's
 * velocity, and grabbing an object the other hand holds passes its joint across.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

namespace PrineVia
{
	public class TBGrabbyHand : TBHand
	{
		//--- Class Variables ---//
		protected TBMotionInputType grabButton;
		/// <summary>
		/// Set by OnDoubleGrab so the next detach keeps the joint component and only clears its
		/// connected body. AttachTouchyTransform resets it afterwards.
		/// </summary>
		protected bool preserveJoint;

		protected Collider nearestTouchyCollider;
		protected List<TBGrabbyGlow> highlights;

		protected float lastReleaseTime;
		protected float grabRadius = 0.085f;
		protected bool wantHighlights = true;
		/// <summary>
		/// Seconds after a release during which no new highlight is shown, matching the 0.2 s layer
		/// swap in SetReleaseObjectMask.
		/// </summary>
		protected float highlightTimeout = 0.2f;
		/// <summary>
		/// Scaled by mass: an object of mass 0.4 gets a joint break force of 2500 × 0.4 = 1000.
		/// </summary>
		protected float baseBreakForce = 2500.0f;

		//--- UnityEvent Methods ---//
		protected override void Start()
		{
			base.Start();
			// Scaled after base.Start so the sphere matches the rig size; a rig scale of 2 gives
			// 0.085 × 2 = 0.17.
			grabRadius *= _cameraRig.cameraScale.x;
			RefreshConnectedHands();
		}

		protected virtual void Update()
		{
			FindNearestGrabbyObject();

			if (TBMotionController.ButtonWasReleased(grabButton, handedness))
			{
				OnRelease();
			}
		}


		//--- Class Methods ---//
		protected virtual void OnGrab()
		{
			if (_touchyTransform == null)
				return;

			TBMotionController.TriggerHapticPulse(handedness);
			_touchyTransform.SendMessage("OnTBGrabbyHandGrab", SendMessageOptions.DontRequireReceiver);

			if (wantHighlights)
				RemoveTouchyObjectHighlight();
			
			if (_touchyObject != null)
			{
				_touchyObject.SetHand(this);
				_touchyObject.OnGrab();
			}
			else
			{
				PlayPickupSound();
				Debug.Log("Touchy transform is " + _touchyTransform.name);
				DefaultGrabInteraction();
			}
		}

		protected virtual void OnRelease()
		{
			// Stopped first so that a Destroy of the joint caused by the release is not taken by
			// CheckForJointBreak as a break.
			StopCoroutine("CheckForJointBreak");
			if (_touchyTransform != null)
			{
				lastReleaseTime = Time.time;

				if (_touchyObject == null)
				{
					_touchyTransform.SendMessage("OnTBGrabbyHandRelease", SendMessageOptions.DontRequireReceiver);
					DefaultReleaseInteraction();
				}
				else
				{
					_touchyObject.OnRelease();
				}
			}
		}

		protected virtual void FindNearestGrabbyObject()
		{   
			// The mask covers both the grabby and the just-released layers, so an object is still
			// found during its release cooldown.
			Collider[] touchyColliders = Physics.OverlapSphere(transform.position, grabRadius, (int)mask);
			if (touchyColliders.Length > 0)
			{
				GameObject nearestTouchyObj = touchyColliders[0].gameObject;
				// Nearness is judged by transform position, not by collider surface, starting from
				// the first hit.
				float curDist = Vector3.Distance(nearestTouchyObj.transform.position, transform.position);
				for (int i = 1; i < touchyColliders.Length; i++)
				{
					float newDist = Vector3.Distance(touchyColliders[i].gameObject.transform.position, transform.position);
					if (newDist < curDist)
					{
						nearestTouchyObj = touchyColliders[i].gameObject;
						curDist = newDist;
					}
				}

				if (wantHighlights)
				{
					CheckForHighlights(nearestTouchyObj.GetComponent<Collider>());
				}

				if (TBMotionController.ButtonWasPressed(grabButton, handedness))
				{
					HookClosestObject(nearestTouchyObj);
				}
			}
			else
			{
				if (nearestTouchyCollider != null && wantHighlights)
				{
					RemoveTouchyObjectHighlight();
				}
			}
		}

		protected void HookClosestObject(GameObject go)
		{
			_touchyCollider = go.GetComponent<Collider>();
			_touchyTransform = go.gameObject.transform;
			_touchyObject = _touchyTransform.GetComponent<TBTouchyObject>();

			// If the other hand already holds this object, that hand releases first with its joint
			// kept, and this hand then reconnects the same joint in OnGrab.
			if (_oppositeHands.grabbyHand != null && _oppositeHands.grabbyHand.GetTouchyTransform() == _touchyTransform)
			{
				_oppositeHands.grabbyHand.OnDoubleGrab(false);
				OnDoubleGrab(true);
			}

			OnGrab();
		}

		protected void CheckForHighlights(Collider newCollider)
		{
			if (_touchyTransform != null)
			{
				return;
			}

			// For example, a release at t = 5.0 keeps highlights off until t = 5.2.
			if (Time.time - lastReleaseTime < highlightTimeout)
			{
				return;
			}

			if (_oppositeHands.grabbyHand != null && _oppositeHands.grabbyHand.GetTouchyTransform() == newCollider.transform)
			{
				return;
			}

			// Highlights are swapped only when the nearest collider changes, so a steady hover
			// does not re-add glow components each frame.
			if (nearestTouchyCollider == null)
			{
				HighlightTouchyObject(newCollider.gameObject);
				nearestTouchyCollider = newCollider;
			}
			else if (nearestTouchyCollider != newCollider)
			{
				RemoveTouchyObjectHighlight();
				HighlightTouchyObject(newCollider.gameObject);
				nearestTouchyCollider = newCollider;
			}
		}

		public virtual void ParentTouchyTransform(bool on)
		{
			if (on)
			{
				_touchyTransform.parent = transform;
			}
			else
			{
				_touchyTransform.parent = null;
			}
		}

		public virtual void AttachTouchyTransform(bool on, TBTouchyAttachType attachType = TBTouchyAttachType.Fixed)
		{
			switch (attachType)
			{
				case TBTouchyAttachType.Fixed:
					if (on)
					{
						// An existing FixedJoint is reused, which is how a joint kept by a double
						// grab is picked up by the second hand.
						_touchyJoint = _touchyCollider.attachedRigidbody.gameObject.GetComponent<FixedJoint>();
						if (_touchyJoint == null)
							_touchyJoint = _touchyCollider.attachedRigidbody.gameObject.AddComponent<FixedJoint>();

						_touchyJoint.connectedBody = attachPoint;
						_touchyJoint.breakForce = baseBreakForce * _touchyCollider.attachedRigidbody.mass;
						StartCoroutine("CheckForJointBreak");
					}
					else
					{
						if (!preserveJoint)
						{
							Destroy(_touchyJoint);
						}
						else
						{
							_touchyJoint.connectedBody = null;
						}
					}
					break;
				case TBTouchyAttachType.RigidSpring:
					if (on)
					{
						_touchySpringJoint = _touchyCollider.attachedRigidbody.gameObject.GetComponent<SpringJoint>();
						if (_touchySpringJoint == null)
							_touchySpringJoint = _touchyCollider.attachedRigidbody.gameObject.AddComponent<SpringJoint>();

						_touchySpringJoint.connectedBody = attachPoint;
						_touchySpringJoint.autoConfigureConnectedAnchor = false;
						_touchySpringJoint.autoConfigureConnectedAnchor = true;
						_touchySpringJoint.spring = 2000f;
						_touchySpringJoint.damper = 1500f;
					}
					else
					{
						if (!preserveJoint)
						{
							Destroy(_touchySpringJoint);
						}
						else
						{
							_touchySpringJoint.connectedBody = null;
						}
					}
					break;
				case TBTouchyAttachType.Hinge:
					if (on)
					{
						// Hinge objects must already carry a SpringJoint; this case only rewires
						// its connected body.
						_touchySpringJoint = _touchyCollider.attachedRigidbody.gameObject.GetComponent<SpringJoint>();

						if (_touchySpringJoint == null)
						{
							Debug.Log("Spring joint must be preconfigured on Hinge type objects!");
							return;
						}

						_touchySpringJoint.connectedBody = attachPoint;
					}
					else
					{
						_touchySpringJoint.connectedBody = null;
					}
					break;
				case TBTouchyAttachType.Parented:
					ParentTouchyTransform(on);
					break;
			}
			// Cleared here so that preserveJoint only carries into the next call after
			// OnDoubleGrab.
			preserveJoint = false;
		}

		public virtual void HideHandModel(bool off)
		{
			if (off)
			{
				_trackedController.ToggleTrackedModel(false, false);
			}
			else
			{
				_trackedController.ToggleTrackedModel(true, false);
			}
		}

		public virtual void OnDoubleGrab(bool secondHand)
		{
			if (!secondHand)
			{
				// The hand that loses the object keeps the joint so the other hand can take it
				// over.
				preserveJoint = true;
				OnRelease();
			}
		}

		//--- Default Object Interactions ---//
		public virtual void DefaultGrabInteraction()
		{
			AttachTouchyTransform(true, TBTouchyAttachType.Fixed);
			HideHandModel(true);
		}

		public virtual void DefaultReleaseInteraction()
		{
			// The object is detached before its velocity is set so it moves freely. References are
			// cleared last because the earlier steps still read _touchyCollider.
			AttachTouchyTransform(false, TBTouchyAttachType.Fixed);
			HideHandModel(false);
			_touchyCollider.attachedRigidbody.velocity = GetHandVelocity();
			_touchyCollider.attachedRigidbody.angularVelocity = GetHandAngularVelocity();
			StartCoroutine(SetReleaseObjectMask(_touchyCollider));
			ClearTouchyObjectReferences();
		}

		//--- Sound Effects ---//
		public virtual void PlayPickupSound()
		{
			MasterAudio.PlaySound3DAtTransform("GrabbyHand_Pickup", transform);
		}

		public virtual void PlayJointBreakSound()
		{
			MasterAudio.PlaySound3DAtTransform("GrabbyHand_JointBreak", transform);
		}


		//--- Helper Methods ---//
		protected void HighlightTouchyObject(GameObject go)
		{
			Debug.Log("Highlighting new object!");
			// A fresh list is built on each call. Before this is called,
			// RemoveTouchyObjectHighlight has already exited the glows of the previous list.
			highlights = new List<TBGrabbyGlow>();
			TBGrabbyGlow curHighlight = go.GetComponent<TBGrabbyGlow>();
			if (curHighlight == null)
			{
				highlights.Add(curHighlight = go.AddComponent<TBGrabbyGlow>());
			}
			else
			{
				highlights.Add(curHighlight);
			}


			if (curHighlight != null)
				curHighlight.OnHoverEnter();

			// GetComponentsInChildren includes the root object itself, so renderers on the root
			// and on each child each get a glow.
			Renderer[] allRenderers = go.GetComponentsInChildren<Renderer>();
			if (allRenderers.Length == 0)
				return;

			for (int i = 0; i < allRenderers.Length; i++)
			{
				curHighlight = allRenderers[i].gameObject.GetComponent<TBGrabbyGlow>();
				if (curHighlight == null)
					highlights.Add(curHighlight = allRenderers[i].gameObject.AddComponent<TBGrabbyGlow>());
				else
					highlights.Add(curHighlight);

				if (curHighlight != null)
					curHighlight.OnHoverEnter();
			}
		}

		protected void RemoveTouchyObjectHighlight()
		{
			if (highlights != null && highlights.Count > 0)
			{
				for (int i = 0; i < highlights.Count; i++)
				{
					highlights[i].OnHoverExit();
				}
			}
			nearestTouchyCollider = null;
		}

		protected IEnumerator SetReleaseObjectMask(Collider c)
		{
			c.gameObject.layer = LayerMask.NameToLayer("Grabby Released Objects");
			yield return new WaitForSeconds(0.2f);
			c.gameObject.layer = LayerMask.NameToLayer("Grabby Objects");
		}

		private IEnumerator CheckForJointBreak()
		{
			// Unity destroys a FixedJoint when it breaks, so this loop ends on a break or on any
			// other destroy of the joint.
			while (_touchyJoint != null)
			{
				yield return new WaitForEndOfFrame();
			}

			PlayJointBreakSound();
			OnRelease();
		}


	}
}
