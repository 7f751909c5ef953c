/*
 * Walks an NPC through checkpoints in array order, forward or backward, setting the current one as
 * the destination each Run. An arrival counts only at the current checkpoint and advances the
 * index. Going past either end disables the AI, wraps around, or turns back. Being blocked can
 * disable the AI, send it back to the last checkpoint it reached, or keep the same target.
 */
using UnityEngine;
using DragonflyExtensions;


public class NPCPatrolAI : BaseNPCAI {

    public Transform[] checkpoint;

    public enum reactionEnum {
        disable,
        loop,
        reverse
    }

    public reactionEnum pathEndReaction;
    public reactionEnum blockedReaction;

    [Tooltip("Whether to navigate forward or backward through checkpoints.")]
    public bool forward = true;

    int _currentCheckpoint = 0;
    int _prevCheckpoint = 0;

    public override void Run() {
        if(!Controller) return;

        if (checkpoint.Length < 1) {
            Debug.LogWarning ("no checkpoints in NPCPatrolAI!");
            return;
        }

        if(_currentCheckpoint < checkpoint.Length) {
            SetDestinationTransformIfNotWaiting (checkpoint[_currentCheckpoint]);
        }
    }

    public override void DestinationReached() {
        // Arrivals anywhere other than the current checkpoint are ignored.
        if (!Controller || !Controller.DestinationTransformIs(checkpoint[_currentCheckpoint])) return;

        // Remembers the checkpoint just reached so Blocked can return to it.
        _prevCheckpoint = _currentCheckpoint;
        _currentCheckpoint += forward ? 1 : -1;

        if(_currentCheckpoint > checkpoint.Length-1 || _currentCheckpoint < 0) {
            switch(pathEndReaction) {

                case reactionEnum.disable:
                    Disable ();
                    break;

                case reactionEnum.reverse:
                    forward = !forward;
                    // Stepping 2 back skips the end checkpoint just reached: with 4 checkpoints
                    // going forward, index 4 becomes 2.
                    _currentCheckpoint += forward ? 2 : -2;
                    break;

                case reactionEnum.loop:
                    // Adding the length before the modulo wraps both ends: 4 becomes 0 and -1
                    // becomes 3 with 4 checkpoints.
                    _currentCheckpoint += checkpoint.Length;
                    _currentCheckpoint %= checkpoint.Length;
                    break; 
            }
        }
    }

    public override void Blocked() {
        switch(blockedReaction) {

            case reactionEnum.disable:
                Disable ();
                break;

            case reactionEnum.reverse:
                forward = !forward;
                // Turns around and heads back to the checkpoint it last reached.
                _currentCheckpoint = _prevCheckpoint;
                Controller.SetDestinationTransform(checkpoint[_currentCheckpoint]);
                Debug.Log("destination transform set to " + checkpoint[_currentCheckpoint].name);
                break;

            case reactionEnum.loop:
                Controller.SetDestinationTransform(checkpoint[_currentCheckpoint]);
                Debug.LogWarning("loop is not a valid reaction for blocked in NPCPatrolAI on " + gameObject.HierarchyPath ());
                break; 
        }
    }

    public void ResetCheckpointCount() {
        // Restarts from the first checkpoint and leaves the direction unchanged.
        _currentCheckpoint = 0;
        _prevCheckpoint = 0;
    }

    void OnDrawGizmos() {
        if (!drawGizmos) return;
        if (checkpoint.Length < 1) return;

        Gizmos.color = Color.yellow;
        for (int i=0; i<checkpoint.Length; i++) {
            Gizmos.DrawSphere (checkpoint[i].transform.position, 0.25f);
            if(i>0) {
                Gizmos.DrawLine (checkpoint[i-1].transform.position, checkpoint[i].transform.position);
            }
        }
        // The closing segment is drawn only for looping paths with more than two checkpoints.
        if(pathEndReaction == reactionEnum.loop && checkpoint.Length > 2) {
            Gizmos.DrawLine (checkpoint[checkpoint.Length-1].transform.position, checkpoint[0].transform.position);
        }
    }
}
