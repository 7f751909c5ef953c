/*
 * Raises OnKidGrabClimbLedge when the Kid's controller reports a ledge grab on this object. The
 * grabbed object is matched against the rigidbody's object when there is one (the collider's
 * attached body, or else one on this object). Otherwise it is matched against the collider's own
 * object.
 */
using UnityEngine;

public class KidClimbingPlatformEvent : MonoBehaviour
{
    [System.Serializable]
    public class ClimbEvent : UnityEngine.Events.UnityEvent { }
    public ClimbEvent OnKidGrabClimbLedge;

    Collider _Collider;
    Rigidbody _Rigidbody;
    bool _hasRigidbody;

    void Awake()
    {
        _Collider = GetComponent<Collider>();

        if (_Collider != null)
        {
            _Rigidbody = _Collider.attachedRigidbody;

            if (_Rigidbody == null)
                _Rigidbody = GetComponent<Rigidbody>();
        }
        else
            _Rigidbody = GetComponent<Rigidbody>();

        _hasRigidbody = _Rigidbody != null;
    }

    void OnEnable()
    {
        // Needs Kid.instance and its Controller to exist by the time this component is enabled;
        // OnDisable removes the same handler.
        Kid.instance.Controller.OnGrabClimbLedge += OnKidClimb;
    }

    void OnDisable()
    {
        Kid.instance.Controller.OnGrabClimbLedge -= OnKidClimb;
    }

    void OnKidClimb(GameObject g)
    {
        if(_hasRigidbody)
        {
            // With a compound body, a grab on any child collider reports the rigidbody's object,
            // so it matches here.
            if (g != _Rigidbody.gameObject)
                return;
        }
        else
        {
            if (g != _Collider.gameObject)
                return;
        }

        if (OnKidGrabClimbLedge != null)
            OnKidGrabClimbLedge.Invoke();
    }
}
