/// <summary>
/// Animator hashes for birds. Birds play legacy Animation clips by name (BirdLegacyAnim), so
/// there are no animator parameters to hash yet.
/// </summary>
public static class BirdAnimHashIDs
{
	public static void InitializeHashIDs()
	{
	}
}
