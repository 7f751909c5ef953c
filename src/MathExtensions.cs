/// <summary>
/// Fixed-size sample buffers kept as plain float arrays.
/// </summary>
public static class MathExtensions
{
	/// <summary>
	/// Shifts every sample one slot toward the front, dropping the oldest, and writes value last.
	/// </summary>
	public static void Enqueue(float[] buffer, float value)
	{
		for (int i = 0; i < buffer.Length - 1; i++)
		{
			buffer[i] = buffer[i + 1];
		}
		buffer[buffer.Length - 1] = value;
	}

	public static float Average(float[] values)
	{
		float sum = 0f;
		for (int i = 0; i < values.Length; i++)
		{
			sum += values[i];
		}
		return sum / values.Length;
	}
}
