using DG.Tweening;
using UnityEngine;

public class LegLayerAnimBehaviour : StateMachineBehaviour 
{
    private float _legLayerWeight;
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        //this is the state machine that turns the legs on Kid
        //if we're transitioning to another animation that has layer transitions, the layer weight goes up by itself
        if (animator.IsInTransition((int)animationLayers.animLegLayer))
        {
            AnimatorTransitionInfo animTransitionInfo = animator.GetAnimatorTransitionInfo((int)animationLayers.animLegLayer);
            float legWeight = 0.0f;
            //this is checking if we're transitioning to turn in place
            if (animator.GetNextAnimatorStateInfo((int)animationLayers.animLegLayer).shortNameHash ==
                KidAnimHashIDs.TurnInPlaceState)
            {
                //if so, make sure the turn in place transition doesn't have layer transitions setup
                legWeight = animTransitionInfo.normalizedTime;
            }
            else
            {
                //otherwise we need to go the "other" place and return the leg layer to 0.
                legWeight = 1.0f - animTransitionInfo.normalizedTime;
            }
            animator.SetLayerWeight((int) animationLayers.animLegLayer, legWeight);
            _legLayerWeight = legWeight;
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The leg layer is always forced back to weight 0 on exit, whatever weight the transition
        // left it at.
        animator.SetLayerWeight((int)animationLayers.animLegLayer, 0.0f);
        _legLayerWeight = 0.0f;
    }
}
