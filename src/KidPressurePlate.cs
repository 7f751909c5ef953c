/*
 * Moves a plate down when the kid stands on it and, for non-completable plates, back up when the
 * kid steps off, firing toggle or completion events. The kid controller events set _pressed.
 * InteractionSequence then tweens the plate and compares _pressed with _activated to decide which
 * event fires. Completable plates never listen for leaving, so once pressed they stay down and
 * complete together with their buddies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

using DarkTonic;
using DarkTonic.MasterAudio;

public class KidPressurePlate : KidInteractiveObject
{
    Vector3 _startPos;
    Vector3 _endPos;

    bool _pressed = false;

    float _movementTime = 0.25f;
    float _movementAmount = 0.1f;

    protected override void Awake()
    {
        base.Awake();
        _startPos = transform.position;
        // The pressed position sits 0.1 units below where the plate starts.
        _endPos = _startPos - Vector3.up * _movementAmount;
    }


    protected override void OnEnable()
    {
        base.OnEnable();
        Kid.instance.Controller.OnStandingOnObject += OnKidStandingOnObject;

        // state-backed pressure plates stay pressed if they get activated
        // Don't listen for standing off event
        if (!completable)
        {
            Kid.instance.Controller.OnLeaveObject += OnKidLeaveObject;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Kid.instance.Controller.OnStandingOnObject -= OnKidStandingOnObject;

        // This must match the condition in OnEnable so the same handlers are removed; completable
        // is expected not to change while the plate is enabled.
        if (!completable)
        {
            Kid.instance.Controller.OnLeaveObject -= OnKidLeaveObject;
        }
    }

    protected override IEnumerator InteractionSequence()
    {
        SetCanBeSelected(false);
        InteractionStart();
        SetInteractionEngaged(true);

        // Press branch: completable plates always move down; others move down only when pressed
        // and not yet activated.
        if ((!completable && !_activated && _pressed) || completable)
        {
            _interactionLoop = InteractionLoop();
            yield return StartCoroutine(_interactionLoop);
        }

        if (!_pressed && !completable)
        {
            _reverseInteractionLoop = ReverseInteractionLoop();
            yield return StartCoroutine(_reverseInteractionLoop);
        }

        SetInteractionEngaged(false);
        // Interaction Loop is Complete

        
        if (completable)
        {
            SetComplete(true);
            if (AllBuddiesComplete())
            {
                CallCompletionEventForSelfAndBuddies();
                _activated = true;
                _complete = true;
            }
        }
        else
        {
            // Non-completable example: stepping on sets _pressed true while _activated is false,
            // so OnToggleOn fires and _activated becomes true. Stepping off makes them differ the
            // other way, and OnToggleOff fires.
            if (_activated != _pressed)
            {
                if (_pressed)
                {
                    if (OnToggleOn != null) OnToggleOn();
                }
                else
                {
                    if (OnToggleOff != null) OnToggleOff();
                }
                _activated = _pressed;
            }
        }
        

        yield return StartCoroutine(_interactionComplete);
        // A plate that has reached _complete stays unselectable after the sequence.
        if (!_complete)
        {
            SetCanBeSelected(true);
        }
    }

    protected override IEnumerator InteractionLoop()
    {
        // The tween is not awaited; the coroutine returns after one frame, so the sequence goes on
        // while the plate is still moving for 0.25 seconds.
        transform.DOMove(_endPos, _movementTime).SetEase(Ease.OutQuad);

        yield return null;
    }

    protected override IEnumerator ReverseInteractionLoop()
    {
        transform.DOMove(_startPos, _movementTime).SetEase(Ease.OutQuad);

        yield return null;
    }

    protected override IEnumerator InteractionComplete()
    {
        yield return null;
    }

    public override void ResetObject()
    {
        base.ResetObject();
        transform.position = _startPos;
        _activated = false;
        // Clearing both flags lets the next step count as a fresh press.
        _pressed = false;
    }

    private void OnKidStandingOnObject(GameObject g)
    {
        // The event carries the object stood on, and only this plate reacts to it.
        if (g != gameObject) return;
        if (_complete) return;              // How the hell did we get on this now?
        if (_interactionEngaged) return;    // In the middle of an interaction
        if (_activated && completable) return;
        // Blocks activating stuff after game is already complete (not sure why this would be a problem)

        if (_pressed) return;   // Sometimes kid stays standing on it while a CCD moves back and it repressed for no reason
        _pressed = true;
        KidInteract();
        MasterAudio.PlaySound3DAtTransform("floor_button_down", transform);
    }

    private void OnKidLeaveObject(GameObject g)
    {
        if (g != gameObject) return;
        if (!_pressed) return;

        _pressed = false;
        // Leaving starts the sequence directly; _pressed is already false, so it takes the release
        // branch and moves the plate up.
        _interactionSequence = InteractionSequence();
        StartCoroutine(_interactionSequence);

        MasterAudio.PlaySound3DAtTransform("floor_button_up", transform);
    }
}
