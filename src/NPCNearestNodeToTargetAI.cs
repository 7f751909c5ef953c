/*
 * Sends an NPC to whichever checkpoint lies nearest its target, which is either the kid or an
 * inspector transform. While a checkpoint chosen here is the destination, each Run picks again, so
 * the NPC follows the target across checkpoints. Once the target stands within 0.2 units of its
 * nearest checkpoint, the destination is cleared. Arriving or being blocked either disables the AI
 * or picks again.
 */
using UnityEngine;
using EasyEditor;
using DragonflyExtensions;


public class NPCNearestNodeToTargetAI : BaseNPCAI {

    public Transform[] checkpoint;

    public bool targetKid;
    [Visibility("targetKid", false)]
    public Transform target;

    public enum reactionEnum {
        disable,
        keepMoving
    }

    public reactionEnum pathEndReaction;
    public reactionEnum blockedReaction;

    /// <summary>
    /// Non-null only while the destination came from this AI; Run uses it to decide whether to keep
    /// re-picking.
    /// </summary>
    Transform _currentCheckpoint;

    void SetCurrentCheckpoint() {

        float minDist = Mathf.Infinity;
        Transform closestCheckpoint = null;
        for (int i=0; i<checkpoint.Length; i++) {
            if (!checkpoint[i]) continue;
            // Distance is measured from the target, not the NPC, so the chosen checkpoint is the
            // one nearest the target.
            float dist = Vector3.Distance (target.position, checkpoint[i].position);
            if(dist < minDist) {
                minDist = dist;
                closestCheckpoint = checkpoint[i];
            }
        }

        // If the target is within 0.2 units of its nearest checkpoint, say 0.1 away, the
        // destination is cleared instead of set.
        if(closestCheckpoint && minDist > 0.2f) {
            _currentCheckpoint = closestCheckpoint;
            Controller.SetDestinationTransform (closestCheckpoint, true);
        }
        else {
            _currentCheckpoint = null;
            Controller.SetDestinationTransform (null);
        }
    }

    public override void Run() {
        if(!Controller) return;

        if (checkpoint.Length < 1) {
            Debug.LogWarning ("no checkpoints in NPCNearestNodeToTargetAI!");
            return;
        }

        // With targetKid set, the target is refreshed from the kid every Run.
        if(targetKid && target != Kid.instance.transform) {
            target = Kid.instance.transform;
        }

        if (!target) {
            Debug.LogWarning ("no target in NPCNearestNodeToTargetAI!");
            return;
        }

        if(!Controller.HasDestinationTransform()) {
            SetCurrentCheckpoint();
        }
        else if(_currentCheckpoint) {
            SetCurrentCheckpoint();
            // Turns the checkpoint itself to face the target on the XZ plane, unless the target has
            // reached its checkpoint and the pick was cleared.
            if(_currentCheckpoint) _currentCheckpoint.LookAtXZ(target);
        }
    }

    public override void DestinationReached() {
        switch(pathEndReaction) {

            case reactionEnum.disable:
                Disable ();
                break;

            case reactionEnum.keepMoving:
            SetCurrentCheckpoint();
                break;
        }
    }

    public override void Blocked() {
        switch(blockedReaction) {

            case reactionEnum.disable:
                Disable ();
                break;

            case reactionEnum.keepMoving:
            SetCurrentCheckpoint();
                break;
        }
    }

    void OnDrawGizmos() {
        if (!drawGizmos) return;
        if (checkpoint.Length < 1) return;

        Transform nearestCheckpoint = null;

        // The green preview uses the same target-based distance as SetCurrentCheckpoint; without a
        // target every checkpoint draws yellow.
        if (target) {
            float minDist = Mathf.Infinity;
            for (int i=0; i<checkpoint.Length; i++) {
                if(!checkpoint[i]) continue;
                float dist = Vector3.Distance (target.transform.position, checkpoint[i].position);
                if(dist < minDist) {
                    minDist = dist;
                    nearestCheckpoint = checkpoint[i];
                }
            }
        }

        for (int i=0; i<checkpoint.Length; i++) {
            if (!checkpoint[i]) continue;
            if (nearestCheckpoint == checkpoint[i]) {
                Gizmos.color = Color.green;
            }
            else {
                Gizmos.color = Color.yellow;
            }
            Gizmos.DrawSphere (checkpoint[i].transform.position, 0.25f);
            Gizmos.DrawLine (transform.position, checkpoint[i].transform.position);
        }
    }
}
