using UnityEngine;

namespace PrineVia {
	/// <summary>
	/// Marks that the pointer's touchpad is in use; TBDaydreamController reads it.
	/// </summary>
	public class TBTouchpad : MonoBehaviour {
	}
}
