/*
 * Marks the Kid as pointing each update, except while the base layer is mid-transition.
 */
using UnityEngine;

public class PointingAnimBehaviour : StateMachineBehaviour  
{
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Kid.instance.Controller.SetPointing(!animator.IsInTransition((int)animationLayers.animBaseLayer));
    }
}
