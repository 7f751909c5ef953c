using UnityEngine;
using EasyEditor;

/// <summary>
/// Marks a waypoint so it shows an icon in the scene view.
/// </summary>
public class Waypoint : MonoBehaviour 
{
    private void OnDrawGizmos()
    {
        Transform transform = GetComponent<Transform>();

        Gizmos.DrawIcon(transform.position, "enemyWaypointGizmo.png");
    }
}
