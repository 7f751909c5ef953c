/*
 * Input device kinds, with Gamepad as the only one.
 */
namespace PrineVia {
	public enum TBInputDevice {
		Gamepad
	}
}
