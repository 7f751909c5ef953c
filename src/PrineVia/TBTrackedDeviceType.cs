namespace PrineVia
{
	/// <summary>
	/// The tracked devices a scene can carry.
	/// </summary>
	public enum TBTrackedDeviceType
	{
		LeftController,
		RightController,
		Gamepad
	}
}
