/*
 * Keeps moving a target transform to random points within radius of a centre, which is the
 * target's position on the first Run. The NPC is sent to the target, and each arrival or block
 * moves the target again.
 */
using UnityEngine;
using DragonflyExtensions;


public class NPCWanderAI : BaseNPCAI {

    public Transform target;
    public float radius = 1f;

    Vector3 _center;
    bool _centerSet = false;

    void MoveTarget() {
        // A random unit-circle point, scaled by radius, is placed around the recorded centre.
        target.transform.position = Random.insideUnitCircle.xzy() * radius + _center;
    }

    public override void Run() {
        // Nothing is done while a destination is set, so the target is re-assigned only after
        // Blocked clears it or before the first move.
        if(!Controller || Controller.HasDestinationTransform()) return;

        if(!_centerSet) {
            _centerSet = true;
            _center = target.transform.position;
            MoveTarget();
        }

        SetDestinationTransformIfNotWaiting(target);
    }

    public override void DestinationReached() {
        if(!Controller) return;
        MoveTarget();
    }

    public override void Blocked() {
        if(!Controller) return;
        MoveTarget();
        // Clearing the destination makes the next Run set the moved target again once waiting is
        // over.
        Controller.SetDestinationTransform (null);
    }

    void OnDrawGizmos() {
        if(!drawGizmos || !target) return;

        Vector3 center = _centerSet ? _center : target.transform.position;

        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere (center, radius);
        Gizmos.color = Color.green;
        Gizmos.DrawSphere (target.transform.position, 0.25f);
        Gizmos.DrawLine (transform.position, target.transform.position);
    }
}
