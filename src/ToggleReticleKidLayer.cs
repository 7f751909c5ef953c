/*
 * Adds or removes the kid layer from the reticle manager's default mask on state entry and exit.
 * Each side has its own enable flag and add-or-remove choice.
 */
using EasyEditor;
using UnityEngine;

public class ToggleReticleKidLayer : StateMachineBehaviour
{
    /// <summary>
    /// With the default settings the kid layer is added on entry and removed on exit, so it is in
    /// the mask only while this state runs.
    /// </summary>
    [Visibility("callStateExit",true)]
    public bool addKidLayerExit = false;

    public bool callStateEnter = true;
    [Visibility("callStateEnter",true)]
    public bool addKidLayerEnter = true;
    public bool callStateExit = true;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(callStateEnter)
            ToggleKidLayer(addKidLayerEnter);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(callStateExit)
            ToggleKidLayer(addKidLayerExit);
    }

    private void ToggleKidLayer(bool addLayer)
    {
        if(addLayer)
        {
            ReticleManager.instance.AddLayerToDefaultMask(Layers.kid);
        }
        else
        {
            ReticleManager.instance.RemoveLayerFromDefaultMask(Layers.kid);
        }
    }
}
