using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// List helpers of the mine-cart track network.
/// </summary>
public static class JunctionExtensions
{
    /// <summary>
    /// Turns on or off every junction that uses this very connection point.
    /// </summary>
    public static void ToggleJunctionsWithConnectionPoint(this List<Junction> junctions, ConnectionPoint point, bool on)
    {
        for (int i = 0; i < junctions.Count; i++)
        {
            if (junctions[i].ContainsConnectionPoint(point))
            {
                junctions[i].connectionActive = on;
            }
        }
    }

    public static bool ContainsJunction(this List<Junction> junctions, Junction junction)
    {
        for (int i = 0; i < junctions.Count; i++)
        {
            if (junctions[i].CompareJunction(junction))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Finds a point at the same alpha (within 0.01), so junctions at one spot share it.
    /// </summary>
    public static bool ContainsConnectionPointWithAlpha(this List<ConnectionPoint> points, float alpha, out ConnectionPoint found)
    {
        for (int i = 0; i < points.Count; i++)
        {
            if (Mathf.Abs(points[i].alpha - alpha) < 0.01f || Mathf.Approximately(points[i].alpha, alpha))
            {
                found = points[i];
                return true;
            }
        }
        found = null;
        return false;
    }
}
