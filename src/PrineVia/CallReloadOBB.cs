using UnityEngine;

namespace PrineVia {
	/// <summary>
	/// Asks the platform to reload the expansion file (OBB) holding the game's resources. There is
	/// no such platform here: the request goes to the log.
	/// </summary>
	public static class CallReloadOBB {
		public static void Reload() {
			Debug.Log("Requesting reload of the OBB resources");
		}
	}
}
