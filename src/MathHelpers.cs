/// <summary>
/// Range remapping helpers (unclamped).
/// </summary>
public static class MathHelpers
{
	/// <summary>
	/// Maps value from [from1, to1] onto [from2, to2].
	/// </summary>
	public static float Remap(float value, float from1, float to1, float from2, float to2)
	{
		return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
	}

	/// <summary>
	/// Maps value from [from, to] onto [0, 1].
	/// </summary>
	public static float Remap01(float value, float from, float to)
	{
		return (value - from) / (to - from);
	}
}
