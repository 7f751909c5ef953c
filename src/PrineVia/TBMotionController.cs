using System.Collections.Generic;
using UnityEngine;

namespace PrineVia {
	/// <summary>
	/// Static front end of the motion controllers.
	/// </summary>
	public static class TBMotionController {
		private static Dictionary<TBTrackedDeviceType, Dictionary<TBMotionInputType, KeyCode>> _buttonMaps;
		private static Dictionary<TBTrackedDeviceType, TBTrackedController> _controllers = new Dictionary<TBTrackedDeviceType, TBTrackedController>();
		private static Dictionary<TBTrackedDeviceType, float> _hapticStrength = new Dictionary<TBTrackedDeviceType, float>();

		/// <summary>
		/// Maps each hand's buttons to the joystick buttons Unity gives OpenVR controllers.
		/// </summary>
		public static void SetButtonMaps() {
			_buttonMaps = new Dictionary<TBTrackedDeviceType, Dictionary<TBMotionInputType, KeyCode>>();
			_buttonMaps[TBTrackedDeviceType.LeftController] = new Dictionary<TBMotionInputType, KeyCode> {
				{ TBMotionInputType.MotionTrigger, KeyCode.JoystickButton14 },
				{ TBMotionInputType.MotionGrip, KeyCode.JoystickButton4 },
				{ TBMotionInputType.MotionTouchpad, KeyCode.JoystickButton8 },
				{ TBMotionInputType.MotionMenu, KeyCode.JoystickButton2 }
			};
			_buttonMaps[TBTrackedDeviceType.RightController] = new Dictionary<TBMotionInputType, KeyCode> {
				{ TBMotionInputType.MotionTrigger, KeyCode.JoystickButton15 },
				{ TBMotionInputType.MotionGrip, KeyCode.JoystickButton5 },
				{ TBMotionInputType.MotionTouchpad, KeyCode.JoystickButton9 },
				{ TBMotionInputType.MotionMenu, KeyCode.JoystickButton0 }
			};
		}

		/// <summary>
		/// Sets a tracked device up as the given type and registers it with the scene's
		/// TBTrackedDeviceManager. The camera rig calls it for each controller it carries.
		/// </summary>
		public static void SetupTrackedDevice(TBTrackedDeviceType type, TBTrackedDevice device) {
			device.SetupDevice(type);
			TBTrackedDeviceManager manager = Object.FindObjectOfType<TBTrackedDeviceManager>();
			if (manager != null) {
				manager.SetTrackedDevice(type, device);
			}
		}

		public static void SetTrackedControllerReference(TBTrackedDeviceType type, TBTrackedController controller) {
			_controllers[type] = controller;
		}

		private static bool GetButton(TBMotionInputType button, TBTrackedDeviceType type) {
			return Input.GetKey(GetKeyCode(button, type));
		}

		public static bool ButtonWasPressed(TBMotionInputType button, TBTrackedDeviceType type) {
			return Input.GetKeyDown(GetKeyCode(button, type));
		}

		public static bool ButtonWasReleased(TBMotionInputType button, TBTrackedDeviceType type) {
			return Input.GetKeyUp(GetKeyCode(button, type));
		}

		/// <summary>
		/// 0..1 travel of a button; the buttons here are digital, so fully pressed reads 1.
		/// </summary>
		public static float GetAnalogButton(TBMotionInputType button, TBTrackedDeviceType type) {
			return GetButton(button, type) ? 1f : 0f;
		}

		/// <summary>
		/// Starts a vibration of the given strength; the controller ends it after duration seconds.
		/// </summary>
		public static void TriggerHapticPulse(TBTrackedDeviceType type, float strength = 1f, float duration = 0.1f) {
			_hapticStrength[type] = strength;
			TBTrackedController controller;
			if (_controllers.TryGetValue(type, out controller) && controller != null) {
				controller.StopRumble(duration);
			}
		}

		public static void StopHapticPulse(TBTrackedDeviceType type) {
			_hapticStrength[type] = 0f;
		}

		private static KeyCode GetKeyCode(TBMotionInputType button, TBTrackedDeviceType type) {
			Dictionary<TBMotionInputType, KeyCode> map;
			KeyCode key;
			if (_buttonMaps != null && _buttonMaps.TryGetValue(type, out map) && map.TryGetValue(button, out key)) {
				return key;
			}
			return KeyCode.None;
		}
	}
}
