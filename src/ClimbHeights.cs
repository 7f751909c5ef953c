/// <summary>
/// Climb height bands, lowest first; the value is the animator's climbHeightInt.
/// </summary>
public enum ClimbHeights
{
	Low,
	Medium,
	High,
	Struggle
}
