/*
 * The two play states that TBGameStateManager switches between.
 */
namespace PrineVia {
	public enum TBGameState {
		InGame,
		Paused
	}
}
