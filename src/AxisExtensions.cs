using UnityEngine;

/// <summary>
/// Turns an Axis into a direction: the object's own right/up/forward in Space.Self, the world ones in
/// Space.World.
/// </summary>
public static class AxisExtensions
{
    public static Vector3 GetAxisDirection(this Transform t, Axis axis, Space space)
    {
        if (space == Space.Self)
        {
            switch (axis)
            {
                case Axis.X: return t.right;
                case Axis.Y: return t.up;
                default: return t.forward;
            }
        }

        switch (axis)
        {
            case Axis.X: return Vector3.right;
            case Axis.Y: return Vector3.up;
            default: return Vector3.forward;
        }
    }
}
