/*
 * Marks a patrol waypoint and draws its icon in the editor.
 */
using UnityEngine;
using EasyEditor;

public class Waypoint : MonoBehaviour 
{
    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "enemyWaypointGizmo.png");
    }
}
