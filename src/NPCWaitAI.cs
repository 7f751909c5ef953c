/*
 * Clears the NPC's destination when enabled, then disables itself once Waiting() returns false.
 */
using UnityEngine;


public class NPCWaitAI : BaseNPCAI {

    public override void Enable() {
        base.Enable ();
        if(Controller) Controller.SetDestinationTransform(null);
    }

    public override void Run() {
        if(Waiting()) return;
        Disable ();
    }

    public override void Blocked() {
        
    }

    public override void DestinationReached() {

    }
}
