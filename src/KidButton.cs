using System.Collections;
using UnityEngine;
using DG.Tweening;
using DarkTonic.MasterAudio;

/// <summary>
/// A push button the kid presses. It stays pushed in (and cannot be chosen) until whatever it
/// started lets it pop back out with ManuallyPushButton(false), e.g. the crane when it is done.
/// </summary>
public class KidButton : KidInteractiveObject
{
    [Tooltip("The part that moves in; this object if empty.")]
    public Transform buttonTop;
    public float pushDepth = 0.05f;

    private Vector3 _topStartLocalPos;
    private bool _pushed;

    protected override void Awake()
    {
        base.Awake();
        if (buttonTop == null)
        {
            buttonTop = transform;
        }
        _topStartLocalPos = buttonTop.localPosition;
    }

    protected override IEnumerator InteractionLoop()
    {
        yield return StartCoroutine(Kid.instance.Interact(interactionAnimation));
        ManuallyPushButton(true);
    }

    /// <summary>
    /// Every press of a freed button is a press "on".
    /// </summary>
    protected override IEnumerator ReverseInteractionLoop()
    {
        _activated = false;
        return InteractionLoop();
    }

    public void ManuallyPushButton(bool pushed)
    {
        if (_pushed == pushed)
        {
            return;
        }
        _pushed = pushed;

        buttonTop.DOKill();
        buttonTop.DOLocalMove(pushed ? _topStartLocalPos - buttonTop.localRotation * Vector3.up * pushDepth : _topStartLocalPos, 0.15f);
        MasterAudio.PlaySound3DAtTransform(pushed ? "floor_button_down" : "floor_button_up", transform);

        if (!pushed)
        {
            _activated = false;
        }
        SetCanBeSelected(!pushed && !_complete);
    }

    /// <summary>
    /// A pushed-in button cannot be chosen.
    /// </summary>
    public override void SetCanBeSelected(bool val)
    {
        base.SetCanBeSelected(val && !_pushed);
    }

    public override void ResetObject()
    {
        base.ResetObject();
        ManuallyPushButton(false);
    }
}
