namespace PrineVia
{
	/// <summary>
	/// How a grabbed object is held by the hand.
	/// </summary>
	public enum TBTouchyAttachType
	{
		Fixed,
		RigidSpring,
		Hinge,
		Parented
	}
}
