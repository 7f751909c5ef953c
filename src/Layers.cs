/// <summary>
/// Indices of the project's physics layers (Ground, Obstacles, Kid, KidInteraction, NarrowGround,
/// NoClimb). Constants, since field initializers and masks are built from them.
/// </summary>
public static class Layers
{
	public const int ground = 8;
	public const int obstacles = 9;
	public const int kid = 10;
	public const int kidInteraction = 11;
	public const int narrowGround = 12;
	public const int noClimb = 13;
}
