/*
 * Raises OnKidStandOnObject and OnKidLeaveObject when the Kid's controller reports standing on or
 * leaving this object. The match target is the rigidbody's object when a rigidbody is found,
 * otherwise the collider's object. So standing on any collider of a compound body counts for the
 * object that holds its rigidbody.
 */
using UnityEngine;

public class KidStandingOnPlatformEvent : MonoBehaviour
{
    [System.Serializable]
    public class GroundedEvent : UnityEngine.Events.UnityEvent { }
    public GroundedEvent OnKidStandOnObject;
    public GroundedEvent OnKidLeaveObject;

    Collider _Collider;
    Rigidbody _Rigidbody;
    bool _hasRigidbody;

    void Awake()
    {
        _Collider = GetComponent<Collider>();

        if (_Collider != null)
        {
            // attachedRigidbody can sit on a parent, so the match target may be an ancestor of
            // this object.
            _Rigidbody = _Collider.attachedRigidbody;

            if (_Rigidbody == null)
                _Rigidbody = GetComponent<Rigidbody>();
        }
        else
        {
            _Rigidbody = GetComponent<Rigidbody>();
            // Only logs; setup continues, and a rigidbody on this object can still serve as the
            // match target.
            Debug.Log("This object needs at least one collider for the <color=yellow>KidStandingOnPlatformEvent</color> to work.", gameObject);
        }

        _hasRigidbody = _Rigidbody != null;
    }

    void OnEnable()
    {
        // Subscribed on each enable and removed in OnDisable, so a disabled component raises
        // nothing.
        Kid.instance.Controller.OnStandingOnObject += KidStandingOnObject;
        Kid.instance.Controller.OnLeaveObject += KidLeaveObject;
    }

    void OnDisable()
    {
        Kid.instance.Controller.OnStandingOnObject -= KidStandingOnObject;
        Kid.instance.Controller.OnLeaveObject -= KidLeaveObject;
    }

    void KidStandingOnObject(GameObject g)
    {
        // The same matching rule is used for standing and for leaving, so each pair of events
        // refers to the same object.
        if (_hasRigidbody)
        {
            if (g != _Rigidbody.gameObject)
                return;
        }
        else
        {
            if (g != _Collider.gameObject)
                return;
        }

        if (OnKidStandOnObject != null)
            OnKidStandOnObject.Invoke();
    }

    /// <summary>
    /// Fires on every leave report for the matched object; there is no check that a stand was
    /// reported first.
    /// </summary>
    void KidLeaveObject(GameObject g)
    {
        if (_hasRigidbody)
        {
            if (g != _Rigidbody.gameObject)
                return;
        }
        else
        {
            if (g != _Collider.gameObject)
                return;
        }

        if (OnKidLeaveObject != null)
            OnKidLeaveObject.Invoke();
    }
}
