using System;

/// <summary>
/// An inspector-set range of floats from which a random value is drawn.
/// </summary>
[Serializable]
public struct floatRange
{
	public float min;
	public float max;

	public float Random()
	{
		return UnityEngine.Random.Range(min, max);
	}
}
