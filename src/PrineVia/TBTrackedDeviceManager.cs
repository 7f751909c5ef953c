using UnityEngine;
using Rewired;

namespace PrineVia
{
	/// <summary>
	/// Handles the setup of global tracked devices
	/// </summary>
	public class TBTrackedDeviceManager : MonoBehaviour {

		/// <summary>
		/// References arrive through SetTrackedDevice. This manager is recreated on every reset, so
		/// they must be set again after each level load.
		/// </summary>
		private TBTrackedDevice leftController;
		private TBTrackedDevice rightController;
		private TBTrackedDevice gamepad;
		private Transform hmd;

		private bool leftConnected;
		private bool rightConnected;

		private bool initialized;
		private bool ready;

		private bool controllersConnected;

		private void Awake()
		{
		}
		private void Start()
		{	

			if (TBGameSettings.controllerRequirements.motionControlSupported) {
			}
		}
		/// <summary>
		/// Returns a tracked controller of the specified type. Checks for inputs on this controller object.
		/// </summary>
		/// <returns>The tracked device.</returns>
		/// <param name="type">Left, Right, or Gamepad</param>
		public TBTrackedDevice GetTrackedDevice(TBTrackedDeviceType type)
		{	
			// Any value outside these three falls through to the error log and returns null.
			switch (type) {
			case TBTrackedDeviceType.LeftController:
				return leftController;
			case TBTrackedDeviceType.RightController:
				return rightController;
			case TBTrackedDeviceType.Gamepad:
				return gamepad;
			}
			Debug.LogError ("Couldn't find tracked device of type '"+type+"'. Make sure it exists in this scene. Otherwise it's not getting set properly by TBInputManager or TBCameraRig.");
			return null;
		}
		/// <summary>
		/// Sets the reference to a tracked device with one passed in
		/// </summary>
		/// <param name="type">Type (left controller etc)</param>
		/// <param name="device">Reference</param>
		public void SetTrackedDevice(TBTrackedDeviceType type, TBTrackedDevice device)
		{
			// Unknown types are ignored without a log. Passing null clears the slot.
			switch (type) {
			case TBTrackedDeviceType.LeftController:
				leftController = device;
				break;
			case TBTrackedDeviceType.RightController:
				rightController = device;
				break;
			case TBTrackedDeviceType.Gamepad:
				gamepad = device;
				break;
			}
			if (TBGameSettings.controllerRequirements.motionControlSupported) {
				int count = (HasTrackedDevice(TBTrackedDeviceType.LeftController) ? 1 : 0) + (HasTrackedDevice(TBTrackedDeviceType.RightController) ? 1 : 0);
				initialized = true;
				ready = count > 0 && count >= TBGameSettings.controllerRequirements.minMotionControllers;
			}
		}

		public bool HasTrackedDevice(TBTrackedDeviceType type)
		{
			switch (type) {
			case TBTrackedDeviceType.LeftController:
				return leftController != null;
			case TBTrackedDeviceType.RightController:
				return rightController != null;
			case TBTrackedDeviceType.Gamepad:
				return gamepad != null;
			}
			Debug.LogWarning ("Uhh...why are we looking for a tracked device that we don't know about?");
			return false;
		}
		/// <summary>
		/// Determines whether the devices are setup and ready to use.
		/// </summary>
		/// <returns><c>true</c> if this instance is ready; otherwise, <c>false</c>.</returns>
		public bool DevicesAreReady()
		{
			return ready;
		}
		/// <summary>
		/// Determines whether this instance has new device data.
		/// </summary>
		/// <returns><c>true</c> if the device data structure is initialized; otherwise, <c>false</c>.</returns>
		public bool DevicesAreInitialized ()
		{
			return initialized;
		}
	}
}
