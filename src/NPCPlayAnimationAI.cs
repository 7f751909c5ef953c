/*
 * When enabled, clears the NPC's destination and applies one animator change: a 0.1-second
 * cross-fade to a state, a trigger, or a bool set to true or false. Run then disables the AI once
 * Waiting() returns false.
 */
using UnityEngine;


public class NPCPlayAnimationAI : BaseNPCAI {

    public string parameter;

    public enum typeEnum {
        state,
        trigger,
        boolTrue,
        boolFalse
    }

    public typeEnum type = typeEnum.state;

    public override void Enable() {
        base.Enable ();

        if(Controller) Controller.SetDestinationTransform(null);
        else return;

        if(!Controller.animator) return;

        switch(type) {
            case typeEnum.state:
                Controller.animator.CrossFade (parameter, 0.1f);
                break;

            case typeEnum.trigger:
                Controller.animator.SetTrigger (parameter);
                break;

            case typeEnum.boolTrue:
                Controller.animator.SetBool(parameter, true);
                break;

            case typeEnum.boolFalse:
                Controller.animator.SetBool(parameter, false);
                break;
        }
    }

    public override void Run() {
        if(Waiting()) return;
        Disable ();
    }

    /// <summary>
    /// There is no destination while this AI runs, so blocked and arrival events have nothing to
    /// react to.
    /// </summary>
    public override void Blocked() {
        
    }

    public override void DestinationReached() {
        
    }
}
