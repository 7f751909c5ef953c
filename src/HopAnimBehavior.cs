/*
 * Climb behaviour that matches the avatar target to the Kid's jump-to position once per state
 * entry, after both base and leg layers leave transition.
 */
using UnityEngine;

public class HopAnimBehavior : ClimbAnimBehaviour 
{
    private bool _matchTargetSet;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(callStateEnter)
            StateEnter();
        // Cleared on every entry, so each new run of the state gets its own MatchTarget call.
        _matchTargetSet = false;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(animator.IsInTransition((int)animationLayers.animBaseLayer) || animator.IsInTransition((int)animationLayers.animLegLayer) || _matchTargetSet)
            return;
        _matchTargetSet = true;
        // Mask (0,1,1) with rotation weight 0 matches only position y and z; the match window
        // comes from climbHeight's time pair.
        animator.MatchTarget(Kid.instance.Controller.GetJumpToPosition(), animator.transform.rotation,
            avatarTarget, new MatchTargetWeightMask(new Vector3(0,1,1),0), _climbTimes[(int)climbHeight].x, _climbTimes[(int)climbHeight].y);
    }
}
