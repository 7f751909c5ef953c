/*
 * The pointer controller inputs that TBDaydreamController's getters read.
 */
namespace PrineVia {
	public enum TBAVRInputType {
		ClickButton,
		AppButton,
		Touchpad
	}
}
