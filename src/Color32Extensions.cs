/*
 * Sets alpha on a by-value copy, leaving the caller's Color32 unchanged.
 */
using UnityEngine;

public static class Color32Extensions
{
	public static Color32 WithAlpha(this Color32 color, byte alpha)
	{
		color.a = alpha;
		return color;
	}
}
