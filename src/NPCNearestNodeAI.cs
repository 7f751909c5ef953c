/*
 * Moves an NPC from checkpoint to checkpoint, each time choosing the nearest one that is not in a
 * short history of recent picks, so it wanders without returning straight back. When no candidate
 * is left, it either disables itself or clears the history and starts over. A blocked path is
 * treated like an arrival and triggers a new pick.
 */
using UnityEngine;
using System.Collections.Generic;
using DragonflyExtensions;


public class NPCNearestNodeAI : BaseNPCAI {

    public Transform[] checkpoint;

    public enum reactionEnum {
        disable,
        keepMoving
    }

    public reactionEnum pathEndReaction;
    public reactionEnum blockedReaction;

    /// <summary>
    /// Recent picks in order, oldest first; every one of them is excluded from the next
    /// nearest-checkpoint search.
    /// </summary>
    List<Transform> _recentCheckpoints = new List<Transform> ();

    void SetCurrentCheckpoint(bool blocked = false) {

        float minDist = Mathf.Infinity;
        while (_recentCheckpoints.Count>2) _recentCheckpoints.RemoveAt(0);

        // The duplicated oldest entry survives the next trim: [A,B] becomes [A,B,A,C] after
        // picking C, which later trims to [A,C] instead of [B,C], so A stays excluded one pick
        // longer.
        if(blocked && _recentCheckpoints.Count>0) {
            // treat blocked like arriving at checkpoint so we don't get stuck bouncing back and forth between two
            _recentCheckpoints.Add(_recentCheckpoints[0]);
        }

        Transform closestCheckpoint = null;
        // Distance is measured from the NPC itself, and unassigned slots are skipped.
        for (int i=0; i<checkpoint.Length; i++) {
            if (!checkpoint[i]) continue;
            if (_recentCheckpoints.Contains(checkpoint[i])) continue;
            float dist = Vector3.Distance (transform.position, checkpoint[i].position);
            if(dist < minDist) {
                minDist = dist;
                closestCheckpoint = checkpoint[i];
            }
        }

        if(closestCheckpoint) {
            Controller.SetDestinationTransform (closestCheckpoint);
            _recentCheckpoints.Add(closestCheckpoint);
        }
        else {
            
            switch(pathEndReaction) {
                case reactionEnum.disable:
                    Disable ();
                    break;

                case reactionEnum.keepMoving:
                    // Clearing the history makes every checkpoint eligible again on the next Run,
                    // which picks when there is no destination.
                    _recentCheckpoints.Clear();
                    break;
            }
        }
    }

    public override void Run() {
        if(!Controller) return;

        if (checkpoint.Length < 1) {
            Debug.LogWarning ("no checkpoints in NPCNearestNodeAI!");
            return;
        }

        if(!Controller.HasDestinationTransform()) {
            // A new checkpoint is chosen only when the controller has no destination and the AI is
            // not waiting.
            if (Waiting ()) return;

            SetCurrentCheckpoint ();
        }
    }

    public override void DestinationReached() {
        if(!Controller) return;

        if(_recentCheckpoints.Count < 1 || 
            !Controller.DestinationTransformIs(_recentCheckpoints.Last())) {
            return;
        }
    }

    public override void Blocked() {
        
        switch(blockedReaction) {
            case reactionEnum.disable:
                Disable ();
                break;

            case reactionEnum.keepMoving:
            SetCurrentCheckpoint(true);
                break;
        }
    }

    void OnDrawGizmos() {
        if (!drawGizmos) return;
        if (checkpoint.Length < 1) return;

        Transform nearestCheckpoint = null;

        // Before any pick has been made, the nearest checkpoint is computed here only so it can be
        // previewed in green.
        if (_recentCheckpoints.Count < 1) {
            float minDist = Mathf.Infinity;
            for (int i=0; i<checkpoint.Length; i++) {
                if(!checkpoint[i]) continue;
                float dist = Vector3.Distance (transform.position, checkpoint[i].position);
                if(dist < minDist) {
                    minDist = dist;
                    nearestCheckpoint = checkpoint[i];
                }
            }
        }

        for (int i=0; i<checkpoint.Length; i++) {
            if (!checkpoint[i]) continue;
            // Last() gives null on an empty list, which matches no assigned checkpoint, so before
            // the first pick only nearestCheckpoint is drawn green.
            if (nearestCheckpoint == checkpoint[i] || _recentCheckpoints.Last() == checkpoint[i]) {
                Gizmos.color = Color.green;
            }
            else if(_recentCheckpoints.Contains(checkpoint[i])) {
                // Red marks checkpoints still excluded by the history; yellow marks those that are
                // eligible.
                Gizmos.color = Color.red;
            }
            else {
                Gizmos.color = Color.yellow;
            }
            Gizmos.DrawSphere (checkpoint[i].transform.position, 0.25f);
            Gizmos.DrawLine (transform.position, checkpoint[i].transform.position);
        }
    }

}
