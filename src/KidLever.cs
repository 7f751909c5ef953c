/*
 * Drives a lever through the kid's interaction. Each interaction loop starts the kid's animation,
 * then waits until ActivationDone raises the shared interaction-complete flag; ActivationDone is
 * reached through LeverAnimation.Activate. The loop then clears the flag again. Forward and
 * reverse clips are picked from the arrays by variant and handed to LeverAnimation to play, ready
 * or resume. ManuallyFlipTrigger flips the lever without the kid, on a fixed one-second delay
 * instead of that flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static ObjectMovementFX;
using DarkTonic.MasterAudio;

public class KidLever : KidInteractiveObject
{
    public LeverAnimation leverAnimation;

    [Tooltip("the animation to play when the lever moves forward. Leave blank if lever can only move forward and forward animation is the default animation.")]
    public string[] forwardAnimation;
    [Tooltip("the animation to play when the lever moves backwards.")]
    public string[] reverseAnimation;
    public string idleAnimation;

    public ObjectMovementFX.SubstanceType substance;

    protected override void Awake()
    {
        base.Awake();
        // LeverAnimation.Activate uses this back-reference to reach ActivationDone; Awake throws
        // if leverAnimation is unassigned.
        leverAnimation.lever = this;
    }

    protected override IEnumerator InteractionLoop()
    {
        StartCoroutine(Kid.instance.Interact(interactionAnimation));

        while (!_interactionAnimationComplete)
        {
            yield return null;
        }
        // Clearing the flag means a later interaction waits for its own ActivationDone instead of
        // ending at once.
        SetInteractionAnimationComplete(false);
    }

    protected override IEnumerator ReverseInteractionLoop()
    {
        StartCoroutine(Kid.instance.Interact(reverseInteractionAnimation));

        while (!_interactionAnimationComplete)
        {
            yield return null;
        }

        SetInteractionAnimationComplete(false);
    }

    string InteractionAnimationName(bool forward, int variant)
    {
        // A variant outside the array gives the empty string, which LeverAnimation.Play turns into
        // the default clip; for example, with two forward clips, variant 2 or -1 plays the
        // default.
        string clip = string.Empty;
        if (forward)
        {
            if(variant > -1 && variant < forwardAnimation.Length)
            {
                clip = forwardAnimation[variant];
            }
        }
        else
        {
            if(variant > -1 && variant < reverseAnimation.Length)
            {
                clip = reverseAnimation[variant];
            }
        }
        return clip;
    }

    public override void PlayInteractionAnimation(bool forward, int variant)
    {
        leverAnimation.Play(InteractionAnimationName(forward, variant));
    }
    public override void ReadyInteractionAnimation(bool forward, int variant)
    {
        leverAnimation.Ready(InteractionAnimationName(forward, variant));
    }
    public override void ResumeInteractionAnimation()
    {
        leverAnimation.Resume();
    }

    public void ActivationDone()
    {
        // Substances other than None and Wood play no sound but still complete the interaction.
        switch (substance)
        {
            case SubstanceType.None:
                MasterAudio.PlaySound3DAtTransform("lever_activate", transform);
                break;
            case SubstanceType.Wood:
                MasterAudio.PlaySound3DAtTransform("lever_activate_wood", transform);
                break;
        }

        SetInteractionAnimationComplete(true);
    }

    public void ManuallyFlipTrigger(bool forward, int variant = 0)
    {
        StartCoroutine(ManuallyFlipTriggerRoutine(forward, variant));
    }

    IEnumerator ManuallyFlipTriggerRoutine(bool forward, int variant)
    {
        PlayInteractionAnimation(forward, variant);
        // A fixed one-second wait is used here, not the flag ActivationDone sets, before the
        // events fire.
        yield return new WaitForSeconds(1.0f);
        if (forward)
        {
            // Forward on a completable lever finishes it and stops selection; otherwise forward
            // toggles on, and reverse always toggles off, completable or not.
            if (completable)
            {
                if (OnInteractionComplete != null) OnInteractionComplete();
                SetComplete(true);
                SetCanBeSelected(false);
            }
            else
            {
                if (OnToggleOn != null) OnToggleOn();
            }
        }
        else
        {
            if(OnToggleOff != null) OnToggleOff();
        }
    } 

    public override void ResetObject()
    {
        base.ResetObject();
        // An empty idleAnimation plays the default clip.
        leverAnimation.Play(idleAnimation);
    }
    
    void OnDrawGizmosSelected()
    {
    }
}
