/*
 * Polls the GVR controller every frame and turns its button and touch edges into events. They are
 * raised in a fixed order: click, app, touch down, swipe, touch up. Its static getters read the
 * same GVR state directly, so callers can poll without subscribing.
 */
using System;
using UnityEngine;

namespace PrineVia {
	/// <summary>
	/// The pointer controller's buttons, touchpad and orientation, read from the GVR controller
	/// each frame. Raises its events on presses, touches and horizontal swipes.
	/// </summary>
	public class TBDaydreamController : MonoBehaviour {
		public static TBDaydreamController instance;

		/// <summary>
		/// The click events are static, so subscribers need no instance. The other events belong to
		/// the instance.
		/// </summary>
		public static event Action OnClickButtonDown;
		public static event Action OnClickButtonUp;
		public event Action OnAppButtonDown;
		public event Action OnAppButtonUp;
		public event Action OnTouchDown;
		public event Action OnTouchUp;
		public event Action<TBTouchpadSwipe> OnSwipe;

		// Share of the touchpad's width a touch must travel sideways to count as a swipe.
		private const float SwipeDistance = 0.3f;

		private Vector2 _touchStart;
		private bool _swiped;

		private void Awake() {
			instance = this;
		}

		private void Update() {
			if (GvrController.ClickButtonDown && OnClickButtonDown != null) {
				OnClickButtonDown();
			}
			if (GvrController.ClickButtonUp && OnClickButtonUp != null) {
				OnClickButtonUp();
			}
			if (GvrController.AppButtonDown && OnAppButtonDown != null) {
				OnAppButtonDown();
			}
			if (GvrController.AppButtonUp && OnAppButtonUp != null) {
				OnAppButtonUp();
			}
			// Each touch records its start and clears _swiped, so one touch can raise at most one
			// swipe.
			if (GvrController.TouchDown) {
				_touchStart = GvrController.TouchPos;
				_swiped = false;
				if (OnTouchDown != null) OnTouchDown();
			}
			if (GvrController.IsTouching && !_swiped) {
				// Only sideways travel from the touch start counts. For example, a start x of 0.2
				// and a current x of 0.55 give travel 0.35, which reaches 0.3 and gives Right. In
				// the touch-down frame the travel is 0.
				float travel = GvrController.TouchPos.x - _touchStart.x;
				if (Mathf.Abs(travel) >= SwipeDistance) {
					_swiped = true;
					if (OnSwipe != null) OnSwipe(travel < 0f ? TBTouchpadSwipe.Left : TBTouchpadSwipe.Right);
				}
			}
			if (GvrController.TouchUp && OnTouchUp != null) {
				OnTouchUp();
			}
		}

		public static Quaternion GetRotation() {
			return GvrController.Orientation;
		}

		public static Vector2 GetTouchPosition() {
			return GvrController.TouchPos;
		}

		/// <summary>
		/// Any other value, such as Touchpad, reads whether the touchpad is being touched.
		/// </summary>
		public static bool GetButton(TBAVRInputType button) {
			switch (button) {
				case TBAVRInputType.ClickButton: return GvrController.ClickButton;
				case TBAVRInputType.AppButton: return GvrController.AppButton;
				default: return GvrController.IsTouching;
			}
		}

		public static bool GetButtonDown(TBAVRInputType button) {
			switch (button) {
				case TBAVRInputType.ClickButton: return GvrController.ClickButtonDown;
				case TBAVRInputType.AppButton: return GvrController.AppButtonDown;
				default: return GvrController.TouchDown;
			}
		}

		public static bool GetButtonUp(TBAVRInputType button) {
			switch (button) {
				case TBAVRInputType.ClickButton: return GvrController.ClickButtonUp;
				case TBAVRInputType.AppButton: return GvrController.AppButtonUp;
				default: return GvrController.TouchUp;
			}
		}
	}
}
