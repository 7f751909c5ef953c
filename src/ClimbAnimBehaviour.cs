using UnityEngine;

public class ClimbAnimBehaviour : StateMachineBehaviour {

    public bool callStateEnter = true;
    //if the climbing bool should be set based on the jump to position
    [EasyEditor.Visibility("callStateEnter", true)]
    public bool stateEnterClimbingBool = true;

    public bool callStateExit = true;
    //if the climbing bool should be set when exiting the state
    [EasyEditor.Visibility("callStateExit", true)]
    public bool stateExitClimbingBool = false;
    
    public ClimbHeights climbHeight;
    public AvatarTarget avatarTarget;
    /// <summary>
    /// One row per ClimbHeights value, read by (int)climbHeight, so rows must keep the enum order.
    /// x is the match start and y the match end in normalized clip time. For example, GROUND
    /// matches from 26% to 86% of the clip.
    /// </summary>
    protected Vector2[] _climbTimes = new Vector2[]
    {
        new Vector2(.260f, .860f),//GROUND
        new Vector2(.300f, .660f),//PLINTH
        new Vector2(.100f, .244f), //CASE BOTTOM
        new Vector2(.03f, .13f) //CASE TOP
    };
    
    Vector3 _targetPos;

	override public void  OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
        if (callStateEnter) {
            StateEnter();
        }
        // The weight mask matches only Y and Z of the position and leaves X to the animation.
        // Rotation weight 0 keeps the current facing.
        animator.MatchTarget(Kid.instance.Controller.GetJumpToPosition(), animator.transform.rotation, avatarTarget, new MatchTargetWeightMask(new Vector3(0, 1, 1), 0f), _climbTimes[(int)climbHeight].x, _climbTimes[(int)climbHeight].y);
	}

    protected void StateEnter() {
        Kid.instance.Controller.SetClimbing(stateEnterClimbingBool);
    }

    override public void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
        if (callStateExit) {
            StateExit();
        }
    }

    void StateExit() {
        Kid.instance.Controller.SetClimbing(stateExitClimbingBool);
    }
}
