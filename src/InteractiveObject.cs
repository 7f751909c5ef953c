/*
 * Shares the selection and interaction flow of objects operated by the player or the kid. While
 * enabled, each instance subscribes to the reticle's global hover and select events and filters
 * them down to its own GameObject. An interaction is a chain of coroutines: InteractionSequence
 * locks selection, calls InteractionStart, waits for InteractionLoop, marks completion when
 * completable, then waits for InteractionComplete. CancelInteraction stops the sequence and loop
 * and runs InteractionCancelled instead. Subclasses override these virtual steps to give each
 * phase its behaviour.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the objects the player grabs (PlayerInteractiveObject) and the kid operates
/// (KidInteractiveObject): selection, hover and select callbacks, the interaction sequence with its
/// loop, cancel and completion, completion buddies, the goal, and reset.
/// </summary>
public abstract class InteractiveObject : MonoBehaviour
{
    public delegate void InteractionEvent();

    [Tooltip("If true, finishing the interaction completes this object.")]
    public bool completable;
    /// <summary>
    /// The check reads only the finishing object's own list. Example: A lists B and B lists
    /// nothing; B finishing raises B's event alone, and A's event waits until A's own sequence
    /// finishes with B complete. For two objects to raise together, each must list the other.
    /// </summary>
    [Tooltip("Completion is raised, for this object and every buddy, only once all of them are complete.")]
    public InteractiveObject[] completionBuddies;

    public InteractionEvent OnInteractionComplete;

    protected bool _canBeSelected = true;
    protected bool _complete;
    protected bool _highlighted;
    /// <summary>
    /// Lets OnInteractionComplete fire at most once, until SetComplete(false) or ResetObject clears
    /// it.
    /// </summary>
    protected bool _completionEventCalled;
    protected Goal _Goal;
    protected Interactors _interactor;

    protected IEnumerator _interactionSequence;
    protected IEnumerator _interactionLoop;
    protected IEnumerator _interactionCancelled;
    protected IEnumerator _interactionComplete;

    protected virtual void Awake()
    {
        _Goal = GetComponent<Goal>();
    }

    protected virtual void Start()
    {
    }

    protected virtual void OnEnable()
    {
        ReticleManager.OnObjectHoverEnter += OnHoverEnter;
        ReticleManager.OnObjectHoverExit += OnHoverExit;
        Reticle.OnObjectSelected += OnSelected;
    }

    protected virtual void OnDisable()
    {
        ReticleManager.OnObjectHoverEnter -= OnHoverEnter;
        ReticleManager.OnObjectHoverExit -= OnHoverExit;
        Reticle.OnObjectSelected -= OnSelected;
        Reticle.OnObjectDeselected -= OnDeselected;
    }

    // SELECTION CALLBACKS (every object hears every event, so each filters to its own GameObject)
    protected virtual void OnHoverEnter(GameObject g)
    {
    }

    protected virtual void OnHoverExit(GameObject g)
    {
        if (g != gameObject)
            return;

        Highlight(false);
    }

    protected virtual void OnSelected(GameObject g)
    {
        if (g != gameObject)
            return;

        if (!CanBeSelected())
        {
            // A refused click gets the feedback routine; a selectable click does nothing in this
            // base.
            StartCoroutine(CantBeSelectedRoutine());
        }
    }

    protected virtual void OnDeselected(GameObject g)
    {
        if (g != gameObject)
            return;

        CancelInteraction();
    }

    // INTERACTION
    protected virtual void InteractionStart()
    {
        // Created here because InteractionSequence runs it at the end; an override that skips the
        // base call leaves it null, and that final StartCoroutine fails.
        _interactionComplete = InteractionComplete();
    }

    protected virtual IEnumerator InteractionSequence()
    {
        // Locked first so further clicks are refused while the sequence runs; in this base only
        // InteractionCancelled unlocks it.
        SetCanBeSelected(false);
        InteractionStart();

        _interactionLoop = InteractionLoop();
        yield return StartCoroutine(_interactionLoop);

        // Completion is marked and raised before InteractionComplete plays, so listeners hear the
        // event before the closing routine.
        if (completable)
        {
            SetComplete(true);
            if (AllBuddiesComplete())
            {
                CallCompletionEventForSelfAndBuddies();
            }
        }

        yield return StartCoroutine(_interactionComplete);
    }

    protected virtual IEnumerator InteractionLoop()
    {
        yield break;
    }

    protected virtual IEnumerator InteractionComplete()
    {
        yield break;
    }

    protected virtual IEnumerator InteractionCancelled()
    {
        SetCanBeSelected(true);
        yield break;
    }

    protected virtual IEnumerator CantBeSelectedRoutine()
    {
        yield break;
    }

    /// <summary>
    /// Stops the running sequence and loop, then runs InteractionCancelled (the release / settle).
    /// </summary>
    public virtual void CancelInteraction()
    {
        if (_interactionSequence != null)
        {
            StopCoroutine(_interactionSequence);
        }
        if (_interactionLoop != null)
        {
            StopCoroutine(_interactionLoop);
        }

        Highlight(false);

        _interactionCancelled = InteractionCancelled();
        StartCoroutine(_interactionCancelled);
    }

    // STATE
    public virtual void SetCanBeSelected(bool val)
    {
        _canBeSelected = val;
    }

    public void SetCanBeSelected()
    {
        // Goes through the virtual overload, so a subclass override of SetCanBeSelected(bool)
        // still runs.
        SetCanBeSelected(true);
    }

    public bool CanBeSelected()
    {
        return _canBeSelected;
    }

    public void Highlight(bool on)
    {
        _highlighted = on;
    }

    public bool HasGoal()
    {
        return _Goal != null;
    }

    public void SetComplete(bool val = true)
    {
        _complete = val;
        // Completion may be raised again once the object has been un-completed.
        if (!val)
        {
            _completionEventCalled = false;
        }
    }

    public bool HasCompletionBuddies()
    {
        return completionBuddies != null && completionBuddies.Length > 0;
    }

    /// <summary>
    /// True when this object and every buddy are complete.
    /// </summary>
    public bool AllBuddiesComplete()
    {
        if (!_complete)
        {
            return false;
        }

        if (HasCompletionBuddies())
        {
            for (int i = 0; i < completionBuddies.Length; i++)
            {
                // A null slot is skipped and counts as complete, so an empty inspector entry never
                // blocks completion.
                if (completionBuddies[i] != null && !completionBuddies[i]._complete)
                {
                    return false;
                }
            }
        }
        return true;
    }

    public void CallCompletionEventForSelfAndBuddies()
    {
        CallCompletionEvent();

        if (HasCompletionBuddies())
        {
            for (int i = 0; i < completionBuddies.Length; i++)
            {
                // Each buddy still passes its own once-only guard, so a buddy that has already
                // raised is not raised twice.
                if (completionBuddies[i] != null)
                {
                    completionBuddies[i].CallCompletionEvent();
                }
            }
        }
    }

    /// <summary>
    /// Raised once per completion, so a completed object re-grabbed with its goal still met does not
    /// raise it again.
    /// </summary>
    void CallCompletionEvent()
    {
        if (_completionEventCalled)
        {
            return;
        }
        _completionEventCalled = true;

        if (OnInteractionComplete != null)
        {
            OnInteractionComplete();
        }
    }

    public virtual void ResetObject()
    {
        // Only completion is cleared, which also re-arms the event; selection state and running
        // coroutines are left as they are.
        _complete = false;
        _completionEventCalled = false;
    }
}
