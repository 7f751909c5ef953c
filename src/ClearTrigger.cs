/*
 * Animator state behaviour that resets a named trigger parameter on state entry, exit or both,
 * each side switched on by its own flag. Trigger names are hashed once in Awake, and those hashes
 * are what ResetTrigger receives.
 */
using EasyEditor;
using UnityEngine;

public class ClearTrigger : StateMachineBehaviour
{
    public bool onStateEnter = false;
    [Visibility("onStateEnter", true)]
    public string triggerToClearOnEnter;
    public bool onStateExit = false;
    [Visibility("onStateExit", true)]
    public string triggerToClearOnExit;

    private int _triggerToClearOnEnterHash;
    private int _triggerToClearOnExitHash;

    /// <summary>
    /// A hash is computed only when its flag is on. A disabled side keeps hash 0, which goes unused
    /// because the same flag gates the reset.
    /// </summary>
    private void Awake()
    {
        if (onStateEnter)
        {
            _triggerToClearOnEnterHash = Animator.StringToHash(triggerToClearOnEnter);
        }
        if (onStateExit)
        {
            _triggerToClearOnExitHash = Animator.StringToHash(triggerToClearOnExit);
        }
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (onStateEnter)
        {
            StateEnter(animator);
        }
    }

    private void StateEnter(Animator a)
    {
        a.ResetTrigger(_triggerToClearOnEnterHash);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (onStateExit)
        {
            StateExit(animator);
        }
    }

    private void StateExit(Animator a)
    {
        a.ResetTrigger(_triggerToClearOnExitHash);
    }
}
