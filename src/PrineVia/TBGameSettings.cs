/*
 * Holds the game's global settings in static fields that Initialize fills. Initialize first probes
 * the ServiceIDs resource and then reads the controller settings. It turns dependent controller
 * flags off when their base feature is unsupported, then loads or creates the player settings and
 * applies their language to the UI. If the probe fails, Initialize stops early and every field
 * keeps its default. The audio and input managers read these fields, so Initialize has to run
 * before them.
 */
using UnityEngine;
using System.IO;

namespace PrineVia {
	public static class TBGameSettings {
		public static TBControllerRequirements controllerRequirements;
		public static TBCalibrationSettings calibrationSettings;
		public static TBQualityLevel qualityLevel;
		public static TBPlayerSettings playerSettings;
        public static TBPlatformServiceIDs platformServiceIDs;

        private static string playerSettingsFilename = "settings.json";
		
		public static void Initialize() {
			// If we can't access streamable assets, then don't bother trying to read settings.
			if (!HasOBBAccess()) {
				return;
			}
			
            //Grab the serialized JSON.
            platformServiceIDs = TBData.DeserializeResourceFile<TBPlatformServiceIDs>("Settings/ServiceIDs");
            TBControllerSettings controllerSettings = TBData.DeserializeResourceFile<TBControllerSettings>("Settings/ControllerSettings");
            controllerRequirements = controllerSettings.requirements;
            // Enforce logical settings
            if (!controllerRequirements.gamepadSupported) {
                controllerRequirements.gamepadEmulatesTouchpad = false;
                controllerRequirements.trackGamepad = false;
            }
            if (!controllerRequirements.motionControlSupported) {
                controllerRequirements.maxMotionControllers = 0;
                controllerRequirements.minMotionControllers = 0;
            }
            if (!controllerRequirements.touchpadSupported) {
                controllerRequirements.gamepadEmulatesTouchpad = false;
                controllerRequirements.mouseEmulatesTouchpad = false;
            }

            calibrationSettings = controllerSettings.calibrationMenu;

			playerSettings = GetPlayerSettings();
			qualityLevel = GetQualityLevel();
            LanguageUI.SetLanguage(playerSettings.languageFull);
        }
		
		/// <summary>
		/// Keeps an object only when the quality level lies between its lowest and highest allowed
		/// levels, both inclusive, by comparing the enums' integer values; a null array does
		/// nothing.
		/// </summary>
		public static void CullIncompatibleSceneObjects(TBCullObject[] cullObjects) {
			if (cullObjects == null) {
				return;
			}
			int count = cullObjects.Length;
			int quality = (int) qualityLevel;
			for (int i = 0; i < count; i++) {
				if (quality > (int) cullObjects[i].highestAllowed || quality < (int) cullObjects[i].lowestAllowed) {
					cullObjects[i].DestroyObject();
				}
			}
		}
		
		/// <summary>
		/// Probes by deserializing the ServiceIDs resource. Any exception is logged and
		/// CallReloadOBB.Reload is called, and the false result makes Initialize skip loading. On
		/// success Initialize reads the same resource again.
		/// </summary>
		private static bool HasOBBAccess() {
			try {
                platformServiceIDs = TBData.DeserializeResourceFile<TBPlatformServiceIDs>("Settings/ServiceIDs");
                return true;
			} catch {
				Debug.LogError("Failed to access OBB file!");
                CallReloadOBB.Reload();
                return false;
			}
		}
			
		private static TBQualityLevel GetQualityLevel() {
			// Fixed, so culling always compares objects against PCHigh.
			return TBQualityLevel.PCHigh;
		}
		
		private static TBPlayerSettings GetPlayerSettings() {
			TBPlayerSettings settings = new TBPlayerSettings();
 			// The filename is looked up in the player's data folder.
 			if (TBData.HasDataFile(playerSettingsFilename)) {
				settings = TBData.DeserializeFromFile<TBPlayerSettings>(playerSettingsFilename);
			}
			// A null prefix means the settings were never filled in, either because no file exists
			// or because the file lacked the field; that case takes the defaults below, which are
			// then saved.
			if (settings.languagePrefix == null) {
				settings.languagePrefix = GetLanguagePrefix(Application.systemLanguage);
                // languageFull keeps the system language even when the prefix above falls back to
                // English.
                settings.languageFull = Application.systemLanguage;
                settings.musicVolume = 1f;
				settings.sfxVolume = 1f;
				settings.voVolume = 1f;
				settings.rightHanded = GvrSettings.Handedness == GvrSettings.UserPrefsHandedness.Right;
				// SavePlayerSettings writes the static field, not the local settings, so the field
				// has to be assigned first.
				playerSettings = settings;
				SavePlayerSettings();
			}
			return settings;
		}

		public static void SavePlayerSettings() {
			TBData.SerializeObjectToFile(playerSettings, playerSettingsFilename);
		}
				
		/// <summary>
		/// Maps five system languages to prefixes; any other language, for example Italian, logs a
		/// warning and yields "en_".
		/// </summary>
		private static string GetLanguagePrefix(SystemLanguage sysLang) {
			switch (sysLang) {
				case (SystemLanguage.English):
					return "en_";
				case (SystemLanguage.Spanish):
					return "es_";
				case (SystemLanguage.German):
					return "de_";
				case (SystemLanguage.French):
					return "fr_";
				case (SystemLanguage.Portuguese):
					return "pt_";
				default:
					Debug.LogWarning("Couldn't find match for language " + sysLang + ". Defaulting to English.");
					return "en_";
			}
		}
	}
}
