/*
 * On every state entry, plays the clip named soundName through the Kid's audio actor.
 */
using UnityEngine;

public class PlaySoundOnEnterBehavior : StateMachineBehaviour
{
    public string soundName;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        Kid.instance.Anim.GetAudioActor().PlayClip(soundName, false, false, 1.0f, 1.0f);
    }
}
