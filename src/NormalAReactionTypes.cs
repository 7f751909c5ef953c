/// <summary>
/// reactionIndexInt values of the kid's normal reactions (2 and up are used by sequences and the
/// dog interactions).
/// </summary>
public static class NormalAReactionTypes
{
	public const int CuriousPeak = 0;
	public const int DramaticPoint = 1;
}
