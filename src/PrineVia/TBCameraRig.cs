using UnityEngine;

namespace PrineVia {
	/// <summary>
	/// Root of the VR camera rig, one in every scene. Its Awake brings the framework up by adding
	/// TBManagers on a GameObject of its own, so a duplicate TBManagers can destroy its object
	/// without taking the rig with it.
	/// </summary>
	public class TBCameraRig : MonoBehaviour {
		public static TBCameraRig instance;

		[HideInInspector]
		public Vector3 cameraScale = Vector3.one;

		public TBTrackedController leftController;
		public TBTrackedController rightController;

		private Camera _centerCamera;

		public float nearClipPlane {
			get { return GetCenterCamera().nearClipPlane; }
			set { GetCenterCamera().nearClipPlane = value; }
		}

		public CameraClearFlags clearFlags {
			get { return GetCenterCamera().clearFlags; }
			set { GetCenterCamera().clearFlags = value; }
		}

		private void Awake() {
			instance = this;
			new GameObject("TBManagers").AddComponent<TBManagers>();
		}

		private void Start() {
			if (TBGameSettings.controllerRequirements.motionControlSupported) {
				TBMotionController.SetupTrackedDevice(TBTrackedDeviceType.LeftController, leftController);
				TBMotionController.SetupTrackedDevice(TBTrackedDeviceType.RightController, rightController);
			}
		}

		/// <summary>
		/// The centre eye: the head transform that everything looks from.
		/// </summary>
		public Transform GetTBCenter() {
			return GetCenterCamera().transform;
		}

		public void SetCameraScale(float scale) {
			cameraScale = Vector3.one * scale;
			transform.localScale = cameraScale;
		}

		private Camera GetCenterCamera() {
			if (_centerCamera == null) {
				_centerCamera = GetComponentInChildren<Camera>(true);
			}
			return _centerCamera;
		}
	}
}
