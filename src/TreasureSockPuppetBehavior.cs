/*
 * Animates a sock puppet treasure. Enabling fires its take-from-shelf trigger and sets a tooltip,
 * and disabling fires the place-back trigger. Pressing or releasing the button sets the open bool
 * and fires the toggle trigger. The tooltip changes with the button state, and a squeak plays on
 * release.
 */
using UnityEngine;
using PrineVia;
using DarkTonic.MasterAudio;
using I2.Loc;

public class TreasureSockPuppetBehavior : TreasureBehavior {
	
    public Animator sockPuppetAnim;
    
    /// <summary>
    /// Parameter hashes are computed once and shared by all instances, so no string lookup happens
    /// per call.
    /// </summary>
    private static int _toggleOpenCloseTriggerHash = Animator.StringToHash("toggleOpenCloseTrigger");
    private static int _takeFromShelfTrigger = Animator.StringToHash("takeFromShelfTrigger");
    private static int _placeBackOnShelfTrigger = Animator.StringToHash("placeBackOnShelfTrigger");
    private static int _openBool = Animator.StringToHash("openBool");

    protected override void OnEnable()
    {
        base.OnEnable();
        if (sockPuppetAnim != null) {
            sockPuppetAnim.SetTrigger(_takeFromShelfTrigger);
        }
        if (TreasureCollection.instance != null) {
            TreasureCollection.instance.SetTreasureBehaviorTooltip(ScriptLocalization.Get("TreasureInteraction_Close"));
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (sockPuppetAnim != null) {
            // Pending triggers are cleared first, so a queued take-from-shelf or toggle cannot
            // fire after the place-back trigger.
            sockPuppetAnim.ResetTrigger(_takeFromShelfTrigger);
            sockPuppetAnim.ResetTrigger(_toggleOpenCloseTriggerHash);
            sockPuppetAnim.SetTrigger(_placeBackOnShelfTrigger);
        }
    }

    protected override void OnButtonDown()
    {
        base.OnButtonDown();
        // Without a TreasureCollection instance the press is ignored entirely, including the
        // animation.
        if (TreasureCollection.instance == null) {
            return;
        }
        TreasureCollection.instance.SetTreasureBehaviorTooltip(ScriptLocalization.Get("TreasureInteraction_Close"));
        // Pressing sets openBool to false and releasing sets it to true. Each change is paired
        // with the toggle trigger.
        sockPuppetAnim.SetBool(_openBool, false);
        sockPuppetAnim.SetTrigger(_toggleOpenCloseTriggerHash);
    }

    protected override void OnButtonUp()
    {
        base.OnButtonUp();
        if (TreasureCollection.instance == null) {
            return;
        }
        MasterAudio.PlaySound3DAtTransform("treasure_sockPuppet_squeak", transform);
        TreasureCollection.instance.SetTreasureBehaviorTooltip(ScriptLocalization.Get("TreasureInteraction_Open"));
        sockPuppetAnim.SetBool(_openBool, true);
        sockPuppetAnim.SetTrigger(_toggleOpenCloseTriggerHash);
    }
}
