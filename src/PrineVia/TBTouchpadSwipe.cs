/*
 * Touchpad swipe directions passed by the controller's OnSwipe; the treasure viewer steps forward
 * on Right, back on Left.
 */
namespace PrineVia {
	public enum TBTouchpadSwipe {
		Left,
		Right
	}
}
