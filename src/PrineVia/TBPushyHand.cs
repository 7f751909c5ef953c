using UnityEngine;

namespace PrineVia
{
	/// <summary>
	/// A hand that pushes things: a solid sphere on the hand's kinematic rigidbody, so loose
	/// objects it meets are shoved aside.
	/// </summary>
	public class TBPushyHand : TBHand
	{
		protected float pushRadius = 0.04f;

		protected override void Start()
		{
			base.Start();
			RefreshConnectedHands();
			SphereCollider pusher = gameObject.AddComponent<SphereCollider>();
			pusher.radius = pushRadius;
		}
	}
}
