using UnityEngine;

/// <summary>
/// Points of interest are points for the NPC to navigate to during
/// search-sequences and, eventually, wander.
/// </summary>
public class PointOfInterest : MonoBehaviour
{
    /// <summary>
    /// Marks a point that random picks avoid and GetKeyPointOfInterest returns.
    /// </summary>
    public bool keyPoint;
}
