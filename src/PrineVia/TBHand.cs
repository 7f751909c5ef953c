/*
 * Base for hand components. Awake caches the rig, the device manager, the tracked controller and a
 * kinematic Rigidbody used as the joint attach point, and builds the layer masks. Subclasses keep
 * the currently grabbed object in the touchy fields and reach the other hand's components through
 * _oppositeHands, which TBAddGrabbyHands fills.
 */
using UnityEngine;

namespace PrineVia
{
	public class TBHand : MonoBehaviour 
	{
		//--- Class Variables ---//
		protected TBCameraRig _cameraRig;
		protected TBTrackedDeviceManager _devices;
		protected TBTrackedController _trackedController;
		/// <summary>
		/// Hides Component.transform with the value cached in Awake.
		/// </summary>
		protected new Transform transform;

		protected LayerMask mask;
		protected LayerMask grabbyMask;
		protected LayerMask releasedMask;
		protected LayerMask playerMask;
		protected TBTrackedDeviceType handedness;

		//Cross-References
		protected HandRefs _oppositeHands;
		/// <summary>
		/// Hand components on this same GameObject, filled by RefreshConnectedHands.
		/// </summary>
		protected HandRefs _connectedHands;

		// Grabby objects can connect to this rigidbody
		protected Rigidbody attachPoint;
		//Touchy transform is the target of the grab
		protected Transform _touchyTransform;
		protected Collider _touchyCollider;
		protected TBTouchyObject _touchyObject;

		protected FixedJoint _touchyJoint;
		protected SpringJoint _touchySpringJoint;

		//--- UnityEvent Methods ---//

		protected virtual void Awake()
		{
			transform = GetComponent<Transform>();
			_devices = GameObject.FindObjectOfType<TBTrackedDeviceManager>();
			_cameraRig = GameObject.FindObjectOfType<TBCameraRig>();
			_trackedController = GetComponent<TBTrackedController>();
			_oppositeHands = new HandRefs();
			_connectedHands = new HandRefs();

			grabbyMask = 1 << LayerMask.NameToLayer("Grabby Objects");
			releasedMask = 1 << LayerMask.NameToLayer("Grabby Released Objects");
			// Both grabby layers are searched; if Grabby Objects were layer 8 and the released
			// layer 9, mask would be 0x100 | 0x200 = 0x300.
			mask = grabbyMask | releasedMask;
			playerMask = 1 << LayerMask.NameToLayer("Player");

			attachPoint = GetComponent<Rigidbody>();
			if (attachPoint == null)
				attachPoint = this.gameObject.AddComponent<Rigidbody>();

			// Kinematic so the attach point follows the tracked transform and joints pull grabbed
			// objects toward it, not the hand toward them.
			attachPoint.isKinematic = true;
		}

		protected virtual void Start() {}


		//--- Class Methods ---//
		public virtual void SetHandedness(TBTrackedDeviceType type)
		{
			handedness = type;

		}

		public virtual void SetTouchyObjectLayer(LayerMask m)
		{
			// The LayerMask converts to its int value and is stored as a layer index, so pass an
			// index such as 9, not a 1 << 9 mask.
			_touchyCollider.gameObject.layer = m;
		}

		protected Vector3 GetHandVelocity()
		{
			return _trackedController.GetVelocity().velocity;
		}

		protected Vector3 GetHandAngularVelocity()
		{
			return _trackedController.GetVelocity().angularVelocity;
		}

		//--- Accessors ---//
		public Transform GetTouchyTransform()
		{
			return _touchyTransform;
		}

		public Collider GetTouchyCollider()
		{
			return _touchyCollider;
		}

		public void ClearTouchyObjectReferences()
		{
			// Called at the end of a default release; until then these fields still describe the
			// held object.
			_touchyTransform = null;
			_touchyCollider = null;
			_touchyObject = null;
		}

		public virtual void SetOppositeHand(TBGrabbyHand hand)
		{
			_oppositeHands.grabbyHand = hand;
		}

		public virtual void SetOppositeHand(TBPushyHand hand)
		{
			_oppositeHands.pushyHand = hand;
		}

		public virtual void SetOppositeHand(TBEquippyHand hand)
		{
			_oppositeHands.equippyHand = hand;
		}

		public virtual void RefreshConnectedHands()
		{
			_connectedHands.grabbyHand = GetComponent<TBGrabbyHand>();
			_connectedHands.pushyHand = GetComponent<TBPushyHand>();
			_connectedHands.equippyHand = GetComponent<TBEquippyHand>();
		}

		public virtual HandRefs GetOppositeHandRefs()
		{
			return _oppositeHands;
		}

		public TBTrackedDeviceType GetHandedness()
		{
			return handedness;
		}
	}

	public class HandRefs
	{
		public TBGrabbyHand grabbyHand;
		public TBPushyHand pushyHand;
		public TBEquippyHand equippyHand;
	}
}
