using UnityEngine;
using Rewired;

namespace PrineVia
{
	/// <summary>
	/// Stores speed and angular velocity
	/// </summary>
	[SerializeField]
	public class TrackedDeviceDynamics {
		public Vector3 velocity;
		public Vector3 angularVelocity;
	}

	/// <summary>
	/// Rotation runs on a repeating timer at the fixed timestep, not every frame, and only while
	/// the renderer is visible and the component enabled.
	/// </summary>
	public class TBBillboardToPlayer : MonoBehaviour {

		public enum BillboardTypes { Both, Vertical, Horizontal };

		public BillboardTypes billboardType = BillboardTypes.Both;

		private Transform _playerHead;

		private Vector3 _lookPosition;

		private void Awake()
		{
			// The head is looked up once. TBCameraRig.instance must exist before this Awake.
			_playerHead = TBCameraRig.instance.GetTBCenter ();

		}
		private void OnEnable()
		{
			OnBecameVisible ();
		}
		private void OnDisable()
		{
			OnBecameInvisible ();
		}
		private void OnBecameVisible()
		{
			// The method is found by the enum value's name, so each BillboardTypes entry needs a
			// private method with exactly that name.
			InvokeRepeating (billboardType.ToString(), Time.fixedDeltaTime, Time.fixedDeltaTime);
		}
		private void OnBecameInvisible()
		{
			// Cancels only the method named by the current billboardType, so change the type while
			// the timer is stopped.
			CancelInvoke (billboardType.ToString());
		}
		//rotate the transform towards the player
		private void Both()
		{
			transform.LookAt (_playerHead);
		}
		//rotate the transform towards the player horizontally
		private void Horizontal()
		{	
			_lookPosition = _playerHead.transform.position;
			// The target keeps this object's x, so the turn is about the x axis only.
			_lookPosition.x = transform.position.x;
			transform.LookAt (_lookPosition);
		}
		//rotate the transform towards the player vertically
		private void Vertical()
		{
			_lookPosition = _playerHead.transform.position;
			// The target keeps this object's height, so the turn is about the vertical axis only.
			_lookPosition.y = transform.position.y;
			transform.LookAt (_lookPosition);
		}
	}

}
