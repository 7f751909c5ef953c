using UnityEngine;

namespace PrineVia {
	/// <summary>
	/// Animator parameter hashes of the framework's own models.
	/// </summary>
	public static class TBHashIDs {
		public static int grabFloat;

		public static void InitializeTBHashIDs() {
			grabFloat = Animator.StringToHash("Grab");
		}
	}
}
