/*
 * Adds input components on Awake according to TBGameSettings.controllerRequirements, so
 * TBGameSettings.Initialize must run first. It also caches the scene's EventSystem on each scene
 * entry for GetEventSystem.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrineVia {
	public class TBInputManager : MonoBehaviour {
        string controllerType;
		EventSystem eventSystem;

		private void Awake() {
			//If we have a pointer, add a touchpad component to track touchpad input.
			if (TBGameSettings.controllerRequirements.touchpadSupported) {
				gameObject.AddComponent<TBTouchpad>();
			}
			if (TBGameSettings.controllerRequirements.motionControlSupported) {
				TBMotionController.SetButtonMaps();
			}
			if (TBGameSettings.controllerRequirements.gamepadSupported) {
				TBGamepad.SetPlayer(0);
			}
			gameObject.AddComponent<TBDaydreamController>(); //constantly on
			gameObject.AddComponent<GvrController>();
		}
		/// <summary>
		/// Returns null until OnEnterNewScene has run, and returns null again after entering a
		/// scene that has no EventSystem.
		/// </summary>
		public EventSystem GetEventSystem() {
			return eventSystem;
		}

		#region Subscribable Events
		private void OnPause() { }
		
		private void OnResume() { }
		
		private void OnSystemPause() { }
		
		private void OnSystemResume() { }

		
		private void OnEnterNewScene() {
			eventSystem = FindObjectOfType<EventSystem>();
		}
		
		/// <summary>
		/// Needs TBManagers.instance at enable time; OnDisable removes the same five handlers.
		/// </summary>
		private void OnEnable() {
			TBGameStateManager.OnPause += OnPause;
			TBGameStateManager.OnResume += OnResume;
			TBGameStateManager.OnSystemResume += OnSystemResume;
			TBGameStateManager.OnSystemPause += OnSystemPause;
			
			TBManagers.instance.SceneManager.OnEnterNewScene += OnEnterNewScene;
		}
		
		private void OnDisable() {
			TBGameStateManager.OnPause -= OnPause;
			TBGameStateManager.OnResume -= OnResume;
			TBGameStateManager.OnSystemResume -= OnSystemResume;
			TBGameStateManager.OnSystemPause -= OnSystemPause;
			
			TBManagers.instance.SceneManager.OnEnterNewScene -= OnEnterNewScene;
		}
        #endregion

        /// <summary>
        /// Returns Gamepad whatever device is actually connected.
        /// </summary>
        public static TBInputDevice GetActiveInputDevice() {
            return TBInputDevice.Gamepad;
        }
	}
}
