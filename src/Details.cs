using System;

/// <summary>
/// Inspector notes on the Roto debug spinners; nothing reads it.
/// </summary>
[Serializable]
public class Details
{
}
