using UnityEngine;

namespace PrineVia {
	/// <summary>
	/// Arm model for a 3-DOF pointer controller: each frame this transform is placed where the
	/// player's hand would hold the controller (an elbow point below and beside the head, turned
	/// with the head's yaw, plus the forearm along the controller's orientation) and faces along
	/// the controller. It is the pointer source the reticle ray follows.
	/// </summary>
	public class TBDaydreamArmModel : MonoBehaviour {
		public static TBDaydreamArmModel instance;

		[Tooltip("Elbow offset from the head for a right-handed player; x is mirrored for the left hand.")]
		public Vector3 elbowOffset = new Vector3(0.195f, -0.5f, 0.075f);
		[Tooltip("Distance from the elbow to the pointer along the controller's forward.")]
		public float forearmLength = 0.35f;

		private bool _centered;

		private void Awake() {
			instance = this;
		}

		private void Update() {
			Transform rig = TBCameraRig.instance.transform;
			Transform head = TBCameraRig.instance.GetTBCenter();
			Quaternion bodyYaw = Quaternion.Euler(0f, head.eulerAngles.y, 0f);
			Quaternion controllerRotation = rig.rotation * TBDaydreamController.GetRotation();

			Vector3 elbow = elbowOffset;
			if (_centered) {
				elbow.x = 0f;
			}
			else if (TBGameSettings.playerSettings != null && !TBGameSettings.playerSettings.rightHanded) {
				elbow.x = -elbow.x;
			}
			transform.position = head.position + bodyYaw * elbow + controllerRotation * (Vector3.forward * forearmLength);
			transform.rotation = controllerRotation;
		}

		public Transform GetPointerSourceTransform() {
			return transform;
		}

		/// <summary>
		/// Centred alignment puts the arm under the middle of the body instead of the handed side.
		/// </summary>
		public void ToggleCenteredAlignment(bool on) {
			_centered = on;
		}
	}
}
