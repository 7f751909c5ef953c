/*
 * Gamepad buttons, sticks, triggers and directional pad inputs, with None first as the default.
 */
namespace PrineVia {
	public enum TBInputType {
		None,
		Action1,
		Action2,
		Action3,
		Action4,
		LeftStickX,
		LeftStickY,
		RightStickX,
		RightStickY,
		LeftBumper,
		RightBumper,
		LeftTrigger,
		RightTrigger,
		LeftStickButton,
		RightStickButton,
		Start,
		Select,
		DPadUp,
		DPadDown,
		DPadLeft,
		DPadRight
	}
}
