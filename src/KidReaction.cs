/// <summary>
/// Kinds of reaction the kid can play toward a target.
/// </summary>
public enum KidReaction
{
	CuriousPeak,
	DramaticPoint
}
