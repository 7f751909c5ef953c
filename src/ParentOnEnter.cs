/*
 * Reparents the kid and an optional NPC under this platform while they stand on it, so they are
 * carried along as it moves. OnEnable subscribes handlers to the standing events of the kid's
 * controller and the npc, and OnDisable removes the same handlers. Each handler ignores events
 * that name any other GameObject. The parent is the rigidbody's transform when Awake found one,
 * and this transform otherwise. When the npc leaves, it is moved back under the CameraZone found
 * above this object; no leave handler is subscribed for the kid.
 */
using UnityEngine;

/// <summary>
/// This class heirarchically parents characters.
/// It is useful for groundable, non-rigidbody objects that act
/// like moving platforms; for those, The collider that detects characters standing
/// upon it will handle it.
/// </summary>
public class ParentOnEnter : MonoBehaviour
{
    [HideInInspector]
    new public Transform transform;

    [Tooltip("Does this affect another character as well? Does not require a value.")]
    public NPCController npc;
    [Tooltip("Does this affect the kid?")]
    public bool affectsKid = true;

    private Collider _Collider;
    private Rigidbody _Rigidbody;
    private CameraZone _CameraZone;

    private bool _hasRigidbody;
	
	void Awake ()
    {
        transform = GetComponent<Transform>();
        _Collider = GetComponent<Collider>();

        // Cache the zone so characters can be returned to it when they leave
        _CameraZone = GetComponentInParent<CameraZone>();

        // With no collider, _hasRigidbody keeps its default false, so the handlers compare against
        // this GameObject instead.
        if (_Collider != null)
        {
            // Fall back to a rigidbody on this object if the collider has none attached
            _Rigidbody = _Collider.attachedRigidbody;
            if (_Rigidbody == null)
            {
                _Rigidbody = GetComponent<Rigidbody>();
            }            

            if (_Rigidbody == null)
            {
                _hasRigidbody = false;
            }
            else
            {
                _hasRigidbody = true;
            }
        }        
	}

    void OnEnable()
    {
        if (affectsKid)
        {
            Kid.instance.Controller.OnStandingOnObject += KidStandingOnObject;        
        }

        if (npc != null)
        {
            npc.OnStandingOnObject += NPCStandingOnObject;
            npc.OnLeaveObject += NPCLeaveObject;
        }
    }

    /// <summary>
    /// Removes the handlers added in OnEnable, using the same affectsKid and npc checks.
    /// </summary>
    void OnDisable()
    {
        if (affectsKid)
        {
            Kid.instance.Controller.OnStandingOnObject -= KidStandingOnObject;
        }

        if (npc != null)
        {
            npc.OnStandingOnObject -= NPCStandingOnObject;
            npc.OnLeaveObject -= NPCLeaveObject;
        }
    }

    /// <summary>
    /// SetParent with worldPositionStays true keeps the character's world position, so only its
    /// parent changes. With a rigidbody, the event must name the rigidbody's GameObject, which may
    /// be an ancestor of this one.
    /// </summary>
    void KidStandingOnObject (GameObject g)
    {
        if (_hasRigidbody)
        {
            if (g != _Rigidbody.gameObject)
            {
                return;
            }

            Kid.instance.transform.SetParent(_Rigidbody.transform, true);
        }
        else
        {
            if (g != gameObject)
            {
                return;
            }

            Kid.instance.transform.SetParent(transform, true);
        }
    }

    void NPCStandingOnObject (GameObject g)
    {        
        if (_hasRigidbody)
        {
            if (g != _Rigidbody.gameObject)
            {
                return;
            }

            npc.transform.SetParent(_Rigidbody.transform, true);
        }
        else
        {
            if (g != gameObject)
            {
                return;
            }

            npc.transform.SetParent(transform, true);
        }
    }

    /// <summary>
    /// Both branches parent the npc to the same CameraZone; they differ only in which GameObject g
    /// must match.
    /// </summary>
    void NPCLeaveObject (GameObject g)
    {
        if (_hasRigidbody)
        {
            if (g != _Rigidbody.gameObject)
            {
                return;
            }

            npc.transform.SetParent(_CameraZone.transform, true);
        }
        else
        {
            if (g != gameObject)
            {
                return;
            }

            npc.transform.SetParent(_CameraZone.transform, true);
        }
    }
}
