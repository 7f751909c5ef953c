namespace PrineVia
{
	/// <summary>
	/// Buttons of a motion controller. The trigger comes first: it is the grab button.
	/// </summary>
	public enum TBMotionInputType
	{
		MotionTrigger,
		MotionGrip,
		MotionTouchpad,
		MotionMenu
	}
}
