using UnityEngine;

public class CanLookAtPlayerBehaviour : StateMachineBehaviour
{
    //handles the setting of the CanLookAtPlayer bool after these transitions

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // This is set every update, so the flag stays true for as long as the state runs, even if
        // something else clears it.
        Kid.instance.Controller.SetCanLookAtPlayer(true);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Kid.instance.Controller.SetCanLookAtPlayer(false);
    }
}
