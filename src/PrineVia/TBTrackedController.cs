using UnityEngine;

namespace PrineVia
{
	/// <summary>
	/// Class representing a motion controller using base classes and Unity animations
	/// </summary>
	public class TBTrackedController : TBTrackedDevice {
		
	
		public GameObject defaultLeftController;
		public GameObject defaultRightController;

		public GameObject defaultLeftHardware;
		public GameObject defaultRightHardware;

		public GameObject defaultGamepadController;
		//sets up the controller appearance
		public override void SetupDevice(TBTrackedDeviceType type)
		{
			
			// Sets deviceType first; Update and RumbleOff read it.
			base.SetupDevice (type);

			//store references to the singelton
			TBMotionController.SetTrackedControllerReference (type,this);

			//instantiate the appropriate visuals
			switch(type)
			{
				case TBTrackedDeviceType.LeftController:
					{
						// Left and right controllers get a base model and a hardware model. The
						// gamepad gets only a base model, so _hardwareTransform stays null for it.
						base._baseTransform = Instantiate<GameObject> (defaultLeftController).transform;
					_hardwareTransform = Instantiate<GameObject> (defaultLeftHardware).transform;
					}
					break;
				case TBTrackedDeviceType.RightController:
					{
						base._baseTransform = Instantiate<GameObject> (defaultRightController).transform;
					_hardwareTransform = Instantiate<GameObject> (defaultRightHardware).transform;
					}
					break;
				case TBTrackedDeviceType.Gamepad:
					{
						base._baseTransform = Instantiate<GameObject> (defaultGamepadController).transform;
					}
					break;
			}

			//align the base model
			_baseTransform.parent = transform;
			// Zeroing the local pose places the model exactly on the tracked pivot.
			_baseTransform.localRotation = Quaternion.identity;
			_baseTransform.localPosition = Vector3.zero;
			_baseTransform.localScale = Vector3.one;

			if (_hardwareTransform != null) {
				_hardwareTransform.parent = transform;
				_hardwareTransform.localRotation = Quaternion.identity;
				_hardwareTransform.localPosition = Vector3.zero;
				_hardwareTransform.localScale = Vector3.one;
				// Starts with the base model shown and the hardware model hidden.
				ToggleHardwareModel (false);
			}


			// Enables per-frame velocity sampling in the base Update.
			trackVelocity = true;

			_baseAnimator = _baseTransform.GetComponentInChildren<Animator>();
			if (_baseAnimator != null) {
				// Trigger animation runs only when the base model has an Animator somewhere below
				// it.
				defaultAnimationUpdates = true;
			}
		}
		private bool defaultAnimationUpdates;
		private Transform _hardwareTransform;
		private TBTrackedDevice _hardwareButtons;
		protected override void Update()
		{
			base.Update ();
			//trigger animations for default models
			if (defaultAnimationUpdates && _baseAnimator.isActiveAndEnabled) {
				// Each frame, the analog trigger value drives the grab parameter.
				_baseAnimator.SetFloat (TBHashIDs.grabFloat, TBMotionController.GetAnalogButton (TBMotionInputType.MotionTrigger, deviceType));
			}
		}
		/// <summary>
		/// Purges the current default model and sets the tracked controller's space to the one passed in at runtime
		/// </summary>
		/// <param name="t">The replacement tracked controller model</param>
		public void SwapTrackedModel(Transform t)
		{
			// The old model is destroyed. The new one keeps its own local scale, unlike
			// SetupDevice, which resets it to one.
			Destroy (_baseTransform.gameObject);
			_baseTransform = t;
			_baseTransform.parent = transform;
			_baseTransform.localRotation = Quaternion.identity;
			_baseTransform.localPosition = Vector3.zero;
			_baseAnimator = _baseTransform.GetComponentInChildren<Animator>();
			defaultAnimationUpdates = _baseAnimator != null;
		}
		public Animator GetMotionControllerAnimator()
		{
			return _baseAnimator;
		}
		/// <summary>
		/// Returns the joysick button on the tracked model, which has to be hijacked to be used with Unity Buttons. Rewired does not support remote input at the time of this release
		/// </summary>
		/// <returns>If the hats are swapped on the left and right, we swap the positions being checked</returns>
		/// <param name="button">The interaction type being used</param>
		public Transform GetButtonPosition (TBMotionInputType button)
		{
			Debug.LogWarning ("Can't display button positions on Gear VR because controllers are not tracked.");
			return null;
		}
		/// <summary>
		/// Toggles the rendering of the tracked controller mesh
		/// </summary>
		/// <param name="on">If set to <c>true</c> on.</param>
		public void ToggleTrackedModel (bool on,bool alsoHideHardwareModel = false)
		{
			// The hardware model is only ever hidden here, never shown, whatever the value of on.
			_baseTransform.gameObject.SetActive (on);
			if (alsoHideHardwareModel && _hardwareTransform != null) {
				_hardwareTransform.gameObject.SetActive (false);
			}
		}
		public void ToggleHardwareModel(bool on)
		{
			// Shows one model and hides the other.
			_hardwareTransform.gameObject.SetActive (on);
			_baseTransform.gameObject.SetActive (!on);
		}

		public void StopRumble (float duration)
		{
			// Schedules the end of the pulse after duration seconds. Calling it again restarts the
			// countdown.
			CancelInvoke ("RumbleOff");
			Invoke ("RumbleOff", duration);
		}
		private void RumbleOff()
		{
			TBMotionController.StopHapticPulse (deviceType);
		}


	}

}
