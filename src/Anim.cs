using UnityEngine;

public abstract class Anim : MonoBehaviour
{
    private Transform _transform;
    private Animator __animator;
    /// <summary>
    /// caches a reference to transform that is a little faster than calling transform and doing a GetComponent every time.
    /// </summary>
    /// <value>The transform.</value>
    public Transform transform
    {
        get
        {
            if (!_transform)
            {
                _transform = GetComponent<Transform>();
            }
            return _transform;
        }
    }

    /// <summary>
    /// Takes the first Animator found on this object or its children, and caches it after the first
    /// lookup.
    /// </summary>
    protected Animator _animator
    {
        get
        {
            if (!__animator)
            {
                __animator = GetComponentInChildren<Animator>();
            }
            return __animator;
        }
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }

    /// <summary>
    /// Root position, rotation and velocity come from the animator's root motion, not from the
    /// transform.
    /// </summary>
    public Vector3 GetRootPosition()
    {
        return _animator.rootPosition;
    }
    public Quaternion GetRootRotation()
    {
        return _animator.rootRotation;
    }

    public Vector3 GetVelocity()
    {
        return _animator.velocity;
    }
}
