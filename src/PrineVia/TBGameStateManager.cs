/*
 * Keeps the current play state in one static field and raises pause or resume events only when a
 * change crosses into or out of Paused.
 */
using System;

namespace PrineVia {
	/// <summary>
	/// The game's play state. Entering Paused raises OnPause; leaving it raises OnResume.
	/// </summary>
	public static class TBGameStateManager {
		public static event Action OnPause;
		public static event Action OnResume;
		public static event Action OnSystemPause;
		public static event Action OnSystemResume;

		private static TBGameState _state = TBGameState.InGame;

		public static TBGameState GetState() {
			return _state;
		}

		/// <summary>
		/// Setting the current state again raises nothing, for example Paused to Paused.
		/// </summary>
		public static void ChangeState(TBGameState state) {
			TBGameState previous = _state;
			_state = state;
			if (state == TBGameState.Paused && previous != TBGameState.Paused) {
				if (OnPause != null) OnPause();
			} else if (previous == TBGameState.Paused && state != TBGameState.Paused) {
				if (OnResume != null) OnResume();
			}
		}
	}
}
