/*
 * Animates a teddy bear treasure while the button is held. A press sets the interacting bool true
 * and fires the interact trigger; release and disable set the bool false and fire the trigger
 * again. The tooltip is set on enable and refreshed on press and release. Press and release do
 * nothing without a TreasureCollection instance.
 */
using UnityEngine;
using PrineVia;
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;


public class TreasureTeddyBearBehavior : TreasureBehavior {

    public Animator teddyBearAnim;

    private static int _interactTrigger = Animator.StringToHash("interactTrigger");
    private static int _isInteractingBool = Animator.StringToHash("isInteractingBool");

    protected override void OnEnable()
    {
        base.OnEnable();
        if (TreasureCollection.instance != null) {
            TreasureCollection.instance.SetTreasureBehaviorTooltip(ScriptLocalization.Get("TreasureInteraction_Interact"));
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (teddyBearAnim != null) {
            // Disabling mid-hold leaves the animator in the non-interacting state.
            teddyBearAnim.ResetTrigger(_interactTrigger);
            teddyBearAnim.SetBool(_isInteractingBool, false);
            teddyBearAnim.SetTrigger(_interactTrigger);
        }
    }

    protected override void OnButtonDown()
    {
        base.OnButtonDown();
        if (TreasureCollection.instance == null) {
            return;
        }
        // Resetting the trigger first drops any unconsumed fire, so only one transition follows
        // the new bool.
        teddyBearAnim.ResetTrigger(_interactTrigger);
        teddyBearAnim.SetBool(_isInteractingBool, true);
        teddyBearAnim.SetTrigger(_interactTrigger);
        TreasureCollection.instance.SetTreasureBehaviorTooltip(ScriptLocalization.Get("TreasureInteraction_Interact"));
    }

    protected override void OnButtonUp()
    {
        base.OnButtonUp();
        if (TreasureCollection.instance == null) {
            return;
        }
        TreasureCollection.instance.SetTreasureBehaviorTooltip(ScriptLocalization.Get("TreasureInteraction_Interact"));
        teddyBearAnim.ResetTrigger(_interactTrigger);
        teddyBearAnim.SetBool(_isInteractingBool, false);
        teddyBearAnim.SetTrigger(_interactTrigger);
    }
}
