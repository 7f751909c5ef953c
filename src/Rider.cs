using UnityEngine;

/// <summary>
/// This class enables another gameObject to be parent-bound to it
/// when the Ride function is called.
/// </summary>
public class Rider : MonoBehaviour
{
    [HideInInspector]
    new public Transform transform;

    public bool canRide = true;

    public delegate void RiderEvent();

    public RiderEvent OnRiderGrabbed;
    public RiderEvent OnRiderReleased;

    [System.Serializable]
    public class GrabEvent : UnityEngine.Events.UnityEvent { }

    public GrabEvent OnGrabbed;
    public GrabEvent OnReleased;

    private Transform _previousParent;
    private Goal _Goal;
    private PlayerMover _PlayerMover;

    private bool _riding;

    void Awake ()
    {
        transform = GetComponent<Transform>();
        _Goal = GetComponent<Goal>();
        _PlayerMover = GetComponent<PlayerMover>();
    }

    /// <summary>
    /// Rides the object on the specified parent.
    /// </summary>
    /// <param name="parent"></param>
    public void Ride (Transform parent)
    {
        if (_riding)
        {
            // We're keeping track of the parent this way because the object may not always
            // be in the same zone.
            _previousParent = CameraZoneManager.instance.GetCurrentZone().transform;
            Release();
        }
        else
        {
            _previousParent = transform.parent;
        }

        _riding = true;

        if (HasPlayerMover())
        {
            _PlayerMover.SetCanBeSelected(false);
        }

        if (OnRiderGrabbed != null)
        {
            OnRiderGrabbed();
        }

        if (OnGrabbed != null)
        {
            OnGrabbed.Invoke();
        }

        transform.SetParent(parent, true);
        Debug.Log("RIDE CALLED on object " + gameObject, gameObject);
    }

    /// <summary>
    /// Releases this object from its riding parent.
    /// </summary>
    public void Release ()
    {
        _riding = false;

        // Going back to the stored parent; world position is not kept here, unlike
        // SetParent(parent, true) in Ride.
        transform.SetParent(_previousParent);
        
        if (OnRiderReleased != null)
        {
            OnRiderReleased();
        }

        if (OnReleased != null)
        {
            OnReleased.Invoke();
        }

        if (HasPlayerMover())
        {
            _PlayerMover.SetCanBeSelected(true);
            // A released object with a PlayerMover goes back to its start position instead of
            // staying where it was dropped.
            _PlayerMover.ReturnToStartPos();
        }
    }

    /// <summary>
    /// Public interface for the "canRide" variable that allows or disallows an NPC
    /// from riding the lift.
    /// </summary>
    public void SetCanRide (bool val)
    {
        canRide = val;
    }

    /// <summary>
    /// Same as SetCanRide(val), but with a Condition for it.
    /// </summary>
    /// <param name="c"></param>
    public void SetCanRideTrueConditionally (Condition c)
    {
        if (c != null)
        {
            if (c.IsMet())
            {
                SetCanRide(true);
            }
        }
        else
        {
            Debug.LogError("You are trying to use SetCanRideTrueConditionally with no Condition defined!", gameObject);
        }
    }

    public void SetCanRideFalseConditionally (Condition c)
    {
        if (c != null)
        {
            if (c.IsMet())
            {
                SetCanRide(false);
            }
        }
        else
        {
            Debug.LogError("You are trying to use SetCanRideFalseConditionally with no Condition defined!", gameObject);
        }
    }

    bool HasGoal()
    {
        return _Goal != null;
    }

    bool HasPlayerMover()
    {
        return _PlayerMover != null;
    }

    /// <summary>
    /// Updates the goal on this object if we have one.
    /// </summary>
    public void UpdateGoal()
    {
        if (HasGoal())
        {
            _Goal.IsSatisfied();
        }
    }
}
