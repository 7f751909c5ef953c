/*
 * On state entry, fires the interact trigger with probability chanceToWave, but only while the
 * can-interact bool is set.
 */
using UnityEngine;

public class InteractWithPlayerBehaviour : StateMachineBehaviour
{
    [Range(0.0f, 1.0f)]
    public float chanceToWave = 0.5f;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!animator.GetBool(KidAnimHashIDs.canInteractWithPlayerBool))
            return;

        if (UnityEngine.Random.value <= chanceToWave)
        {
            animator.SetTrigger(KidAnimHashIDs.interactWithPlayerTrigger);
        }
    }
}
