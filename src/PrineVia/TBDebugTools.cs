/*
 * Debug drawing that shows a plane as a yellow cross with a cyan normal, and an arrow gizmo with a
 * two-line head.
 */
using UnityEngine;

namespace PrineVia
{
    /// <summary>
    /// Debug drawing helpers (scene view lines and gizmos).
    /// </summary>
    public static class TBDebugTools
    {
        /// <summary>
        /// Draws a plane as a cross of lines through origin, with its normal.
        /// </summary>
        public static void DrawPlaneDebug(Vector3 origin, Vector3 normal)
        {
            // Crossing with up degenerates for a near-vertical normal, so right is used once the
            // absolute dot product exceeds 0.99.
            Vector3 side = Vector3.Cross(normal, Mathf.Abs(Vector3.Dot(normal.normalized, Vector3.up)) > 0.99f ? Vector3.right : Vector3.up).normalized;
            Vector3 other = Vector3.Cross(normal, side).normalized;
            float size = normal.magnitude;
            Debug.DrawRay(origin - side * size, side * size * 2f, Color.yellow);
            Debug.DrawRay(origin - other * size, other * size * 2f, Color.yellow);
            Debug.DrawRay(origin, normal, Color.cyan);
        }

        public static void DrawArrowGizmo(Vector3 from, Vector3 direction, float headLength, float headAngle)
        {
            Gizmos.DrawRay(from, direction);
            // Turning forward by 180 plus or minus headAngle about the arrow's up gives two barbs
            // pointing back from the tip.
            Vector3 right = Quaternion.LookRotation(direction) * Quaternion.Euler(0f, 180f + headAngle, 0f) * Vector3.forward;
            Vector3 left = Quaternion.LookRotation(direction) * Quaternion.Euler(0f, 180f - headAngle, 0f) * Vector3.forward;
            Gizmos.DrawRay(from + direction, right * headLength);
            Gizmos.DrawRay(from + direction, left * headLength);
        }
    }
}
