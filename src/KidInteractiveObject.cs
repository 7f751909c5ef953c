using System.Collections;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// An object the kid operates. The player selects its interaction icon, the kid walks to the
/// interaction location (Kid.SetTargetObject) and on arrival calls KidInteract, which runs the
/// interaction sequence: the loop (or the reverse loop when the object is already on), then
/// completion, or a toggle on / off.
/// </summary>
public class KidInteractiveObject : InteractiveObject
{
    /// <summary>
    /// The value is the kid animator's interaction index, so the order must match its controller.
    /// </summary>
    public enum Animations
    {
        None,
        CrankVertical,
        CrankHorizontal,
        PickUpAndStash,
        PickUpAndHold,
        LightTorch,
        UseLever,
        WrongItem,
        UseWheel,
        UseLeverReverse,
        UseWheelReverse,
    }

    public KidInteractionType interactionType;
    public Item.Types itemRequirement;
    public Transform interactionLocation;
    public Animations interactionAnimation;
    public Animations reverseInteractionAnimation;
    public bool allowKidIK = true;

    [Header("Interaction Icon")]
    public bool showInteractionIcon = true;
    public Vector3 interactionIconOffset = Vector3.up;

    [Tooltip("Scene wiring for toggles: invoked whenever OnToggleOn / OnToggleOff is raised.")]
    public ObjectEvent toggleOnEvents;
    public ObjectEvent toggleOffEvents;

    public InteractionEvent OnToggleOn;
    public InteractionEvent OnToggleOff;

    protected bool _activated;
    protected bool _interactionEngaged;
    protected bool _interactionAnimationComplete;
    protected IEnumerator _reverseInteractionLoop;
    protected InteractionIcon _interactionIcon;

    protected override void Awake()
    {
        base.Awake();
        _interactor = Interactors.Kid;

        OnToggleOn += InvokeToggleOnEvents;
        OnToggleOff += InvokeToggleOffEvents;

        CreateInteractionIcon();
    }

    void CreateInteractionIcon()
    {
        InteractionIcon prefab = InteractionIconManager.GetIconPrefab();
        if (prefab != null)
        {
            _interactionIcon = Instantiate(prefab);
        }
        else
        {
            GameObject go = new GameObject("InteractionIcon");
            go.layer = Layers.kidInteraction;
            go.AddComponent<SphereCollider>().isTrigger = true;
            _interactionIcon = go.AddComponent<InteractionIcon>();
        }

        _interactionIcon.transform.SetParent(transform);
        ResetInteractionIconPosition(true);
        _interactionIcon.SetInteractiveObject(this);

        if (_interactionIcon.actionIconRenderer is SpriteRenderer && prefab != null)
        {
            ((SpriteRenderer)_interactionIcon.actionIconRenderer).sprite = itemRequirement != Item.Types.None
                ? InteractionIconManager.GetItemIcon(itemRequirement)
                : InteractionIconManager.GetInteractionIcon(interactionType);
        }

        _interactionIcon.gameObject.SetActive(showInteractionIcon);
    }

    /// <summary>
    /// Puts the icon back above the object (it may have moved or fallen); immediate snaps, otherwise
    /// it glides there.
    /// </summary>
    protected void ResetInteractionIconPosition(bool immediate)
    {
        Vector3 pos = transform.position + interactionIconOffset;
        _interactionIcon.transform.rotation = Quaternion.identity;
        if (immediate)
        {
            _interactionIcon.transform.position = pos;
        }
        else
        {
            _interactionIcon.transform.DOMove(pos, 0.25f);
        }
    }

    public InteractionIcon GetInteractionIcon()
    {
        return _interactionIcon;
    }

    public bool HasInteractionLocation()
    {
        return interactionLocation != null;
    }

    /// <summary>
    /// The icon is shown only while the object can be selected.
    /// </summary>
    public override void SetCanBeSelected(bool val)
    {
        base.SetCanBeSelected(val);
        if (_interactionIcon != null)
        {
            _interactionIcon.gameObject.SetActive(val && showInteractionIcon);
        }
    }

    /// <summary>
    /// Called by the kid on reaching the object (and by plates when stood on). A kid sent here
    /// without the item it needs shakes his head instead.
    /// </summary>
    public void KidInteract()
    {
        if (Kid.instance.GetTargetInteractiveObject() == this && !Kid.instance.HasCorrectItemForTargetObject())
        {
            StartCoroutine(WrongItemRoutine());
            return;
        }

        _interactionSequence = InteractionSequence();
        StartCoroutine(_interactionSequence);
    }

    IEnumerator WrongItemRoutine()
    {
        yield return StartCoroutine(Kid.instance.Interact(Animations.WrongItem));
        Kid.instance.CancelTargetInteractiveObject();
    }

    protected override IEnumerator InteractionSequence()
    {
        SetCanBeSelected(false);
        InteractionStart();
        SetInteractionEngaged(true);

        if (_activated)
        {
            _reverseInteractionLoop = ReverseInteractionLoop();
            yield return StartCoroutine(_reverseInteractionLoop);
        }
        else
        {
            _interactionLoop = InteractionLoop();
            yield return StartCoroutine(_interactionLoop);
        }

        SetInteractionEngaged(false);

        // The kid keeps this as his target until the loop is done (KidAnim reads it); letting go of
        // it re-enables selection, which a completable object then turns off again. This comes
        // before the events, so what they start (a clamp locking its lever) has the last word.
        if (Kid.instance.GetTargetInteractiveObject() == this)
        {
            Kid.instance.CancelTargetInteractiveObject();
        }
        SetCanBeSelected(!completable);

        if (completable)
        {
            SetComplete(true);
            _activated = true;
            if (AllBuddiesComplete())
            {
                CallCompletionEventForSelfAndBuddies();
            }
        }
        else
        {
            _activated = !_activated;
            if (_activated)
            {
                if (OnToggleOn != null) OnToggleOn();
            }
            else
            {
                if (OnToggleOff != null) OnToggleOff();
            }
        }

        yield return StartCoroutine(_interactionComplete);
    }

    protected virtual IEnumerator ReverseInteractionLoop()
    {
        yield break;
    }

    protected void SetInteractionEngaged(bool val)
    {
        _interactionEngaged = val;
    }

    protected void SetInteractionAnimationComplete(bool val)
    {
        _interactionAnimationComplete = val;
    }

    // The object's own animation, lined up with the kid's (levers, wheels).
    public virtual void PlayInteractionAnimation(bool forward, int variant)
    {
    }

    public virtual void ReadyInteractionAnimation(bool forward, int variant)
    {
    }

    public virtual void ResumeInteractionAnimation()
    {
    }

    public override void ResetObject()
    {
        if (_complete)
        {
            SetCanBeSelected(true);
        }
        base.ResetObject();
        // A toggled-on object is turned off as the kid would turn it, so what it drove goes back too.
        if (_activated && !completable && OnToggleOff != null) OnToggleOff();
        _activated = false;
        SetInteractionEngaged(false);
        SetInteractionAnimationComplete(false);
    }

    void InvokeToggleOnEvents()
    {
        if (toggleOnEvents != null)
        {
            toggleOnEvents.Invoke();
        }
    }

    void InvokeToggleOffEvents()
    {
        if (toggleOffEvents != null)
        {
            toggleOffEvents.Invoke();
        }
    }
}
