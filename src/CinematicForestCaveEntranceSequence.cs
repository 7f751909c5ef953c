/// <summary>
/// Adds nothing to CinematicSequence. It exists as its own type that can be attached.
/// </summary>
public class CinematicForestCaveEntranceSequence : CinematicSequence
{
}
