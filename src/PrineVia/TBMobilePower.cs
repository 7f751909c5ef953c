/*
 * Keeps power-saving state in static fields. TogglePowerSavingMode switches the XR eye texture
 * scale between 1.0 while saving and 1.3 otherwise, and the query methods return the stored flags.
 */
using UnityEngine;
using UnityEngine.XR;

namespace PrineVia {
	public static class TBMobilePower {
		private static float _maxTemp = 357f;
		private static float _safeTemp = 337f;
		private static float _dangerousTemp = 354f;
		private static float _currentTemp;
		private static bool _deviceIsHot;
		private static bool _powerSavingMode;
		private static bool _moderateSavingMode;
		private static int _antialiasingLevel = -1;
		private static bool _hasFiredHeatWarning;
		
		public static bool IsDeviceTooHot() {
            return false;
        }
		
		public static void TogglePowerSavingMode(bool on, bool force = false) {
			// A call that repeats the current state is ignored unless force is true, which applies
			// the settings again anyway.
			if (!force && _powerSavingMode == on) {
				return;
			}
			
			_powerSavingMode = on;

			if (on) {
				// Both branches set the same 1/30 s frame-time cap, so only the resolution scale
				// differs between them.
				Time.maximumDeltaTime = 1.0f / 30f;
				XRSettings.eyeTextureResolutionScale = 1.0f;
            } else {
                XRSettings.eyeTextureResolutionScale = 1.3f;
                Time.maximumDeltaTime = 1.0f / 30f;
            }
        }
		public static bool IsPowerSaving() {
			return _powerSavingMode;
		}
		
		public static bool IsModerateSaving() {
			return _moderateSavingMode;
		}
		
		public static bool IsDeviceHot() {
			return _deviceIsHot;
		}
		
		public static void ChangeMobilePerformance(int cpu = 2, int gpu = 2) {
		}
	}
}
