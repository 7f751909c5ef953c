using UnityEngine;

public static class Vector3Extensions
{
	/// <summary>
	/// The horizontal components (x, z) as a Vector2.
	/// </summary>
	public static Vector2 xz(this Vector3 v)
	{
		return new Vector2(v.x, v.z);
	}

	/// <summary>
	/// The squared distance between two points, (a - b).sqrMagnitude.
	/// </summary>
	public static float SquareDistance(this Vector3 a, Vector3 b)
	{
		return (a - b).sqrMagnitude;
	}
}
