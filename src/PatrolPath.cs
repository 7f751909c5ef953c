/*
 * Holds the ordered waypoint transforms that enemies patrol by index, and draws yellow lines
 * between neighbouring waypoints in the editor.
 */
using UnityEngine;
using EasyEditor;

public class PatrolPath : MonoBehaviour {

    public Transform[] waypoints;

    /// <summary>
    /// Exposed as an inspector button; grows the array by one, keeping existing entries in order,
    /// and parents a new Waypoint at the path's local origin.
    /// </summary>
    [Inspector]
    void AddWaypoint()
    {
        if(waypoints == null)
        {
            waypoints = new Transform[1];

            Transform newWaypoint       = new GameObject("Waypoint").transform;
            newWaypoint.gameObject.AddComponent<Waypoint>();                //adding waypoint component so it gets picked up by selection methods
            newWaypoint.SetParent(transform, true);
            newWaypoint.localPosition   = Vector3.zero;

            waypoints[0]                = newWaypoint;
        }

        Transform[] originalWaypoints = waypoints;

        waypoints                   = new Transform[originalWaypoints.Length + 1];

        for(int i = 0; i < originalWaypoints.Length; i++)
        {
            waypoints[i] = originalWaypoints[i];
        }

        Transform newWaypoint2      = new GameObject("Waypoint").transform;
        newWaypoint2.gameObject.AddComponent<Waypoint>();                //adding waypoint component so it gets picked up by selection methods
        newWaypoint2.SetParent(transform, true);
        newWaypoint2.localPosition  = Vector3.zero;

        waypoints[waypoints.Length - 1] = newWaypoint2;
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "enemyPathGizmo.png");
        // Only the icon is drawn for a path under two waypoints; a null entry drops its two
        // adjacent segments, and no segment joins the last waypoint back to the first.
        if(waypoints == null)
        {
            return;
        }

        if (waypoints.Length < 2)
        {
            return;
        }

        Gizmos.color = Color.yellow;
        for (int i = 0; i < waypoints.Length - 1; i++)
        {
            if (waypoints[i] != null && waypoints[i + 1] != null)
            {
                Gizmos.DrawLine(waypoints[i].position, waypoints[i + 1].position);
            }
        }
    }
}
