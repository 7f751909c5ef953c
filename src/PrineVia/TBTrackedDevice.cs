using UnityEngine;
using UnityEngine.UI;
using Rewired;

namespace PrineVia
{
	/// <summary>
	/// Base class for tracked devices that are abstracted to use common code for velocity tracking and other features
	/// </summary>
	public class TBTrackedDevice : MonoBehaviour {

		/// <summary>
		/// Hides Component.transform with a reference cached in Awake.
		/// </summary>
		protected Transform transform;
		//the 'base' reference is used as a pivot point for all animated parts (e.g. tracked controller transforms)
		protected Transform _baseTransform;
		//the 'base' animator, for triggering "held" type animations on the main controller model (trigger animations are on base transform children)
		protected Animator _baseAnimator;
		//the type of device this class represents
		protected TBTrackedDeviceType deviceType;


		//calculate motion control dynamics
		protected bool trackVelocity;
		protected TrackedDeviceDynamics[] dynamics;
		/// <summary>
		/// Size of the sample ring. Ten samples at 90 frames per second cover about 0.11 s.
		/// </summary>
		protected int numSamples = 10;
		protected int sampleIndex;
		protected Vector3 lastPosition;
		protected Vector3 lastRotation;
		protected TrackedDeviceDynamics currentFrameDynamics;

		protected  virtual void Awake()
		{
			transform = GetComponent<Transform> ();
		}
		private void Start()
		{
			ResetVelocitySamples();
		}
		protected virtual void Update()
		{
			// Cleared each frame, so GetVelocity averages at most once per frame.
			currentFrameDynamics = null;
			//record motion dynamics if we're tracking them
			if (trackVelocity) {
				RecordVelocitySamples ();
			}
		}
		/// <summary>
		/// Called when the device is first setup. Must be called manually if we don't let TBMotionController handle it.
		/// </summary>
		/// <param name="type">The type of device being setup</param>
		public virtual void SetupDevice(TBTrackedDeviceType type)
		{	
			deviceType = type;
		}
		/// <summary>
		/// Returns the transform to use for parenting within this device (and its visual data) to position it in the scene.
		/// </summary>
		/// <returns>The transform.</returns>
		public virtual Transform GetTransform()
		{
			return transform;
		}
		/// <summary>
		/// Returns the motion dynamics of this tracked device
		/// </summary>
		/// <returns>Tracked device speed and angular velocity</returns>
		public virtual TrackedDeviceDynamics GetVelocity()
		{
			if (currentFrameDynamics == null) {
				currentFrameDynamics = CalculateDynamics ();
			}
			return currentFrameDynamics;
		}
		public virtual Animator GetBaseAnimator()
		{
			return _baseAnimator;
		}
		/// <summary>
		/// Caculates this frame's motion dynamics by averaging the last set of samples
		/// </summary>
		/// <returns>The dynamics of the tracked device</returns>
		protected TrackedDeviceDynamics CalculateDynamics()
		{
			TrackedDeviceDynamics result = new TrackedDeviceDynamics ();
			Vector3 velocitySum = Vector3.zero;
			Vector3 angularVelocitySum = Vector3.zero;
			for (int i = 0; i < dynamics.Length; i++) {
				if (dynamics [i] != null) {
					velocitySum += dynamics [i].velocity;
					angularVelocitySum += dynamics [i].angularVelocity;
				}
			}
			// Divides by the full ring length. For example, ten samples summing to 12 m/s give 1.2
			// m/s.
			result.velocity = velocitySum / dynamics.Length;
			result.angularVelocity = angularVelocitySum / dynamics.Length;
			return result;
		}
		/// <summary>
		/// Records a single frame of dynamic measurements and fills in the structure
		/// </summary>
		protected void RecordVelocitySamples()
		{
			// Displacement over frame time. For example, 0.02 m in 0.011 s is about 1.8 m/s.
			// Angular velocity is in degrees per second from Euler angle differences, each taken the
			// short way round, so 359 to 1 degree is 2 degrees.
			dynamics [sampleIndex].velocity = (transform.position - lastPosition) / Time.deltaTime;
			Vector3 euler = transform.eulerAngles;
			dynamics [sampleIndex].angularVelocity = new Vector3 (Mathf.DeltaAngle (lastRotation.x, euler.x), Mathf.DeltaAngle (lastRotation.y, euler.y), Mathf.DeltaAngle (lastRotation.z, euler.z)) / Time.deltaTime;
			sampleIndex++;
			// Wraps so the oldest sample is overwritten next.
			if (sampleIndex == dynamics.Length) {
				sampleIndex = 0;
			}
			lastPosition = transform.position;
			lastRotation = transform.eulerAngles;
		}
		/// <summary>
		/// Resets the velocity samples array with new empty sample objects
		/// </summary>
		protected void ResetVelocitySamples()
		{
			// numSamples must be set before Start to change the ring size.
			dynamics = new TrackedDeviceDynamics[numSamples];
			for (int i = 0; i < dynamics.Length; i++) {
				dynamics [i] = new TrackedDeviceDynamics ();
			}
			if (lastPosition != Vector3.zero) {
				RecordVelocitySamples ();
			}
			sampleIndex = 0;
		}

		public TBTrackedDeviceType GetDeviceType()
		{
			return deviceType;
		}
	}
}
