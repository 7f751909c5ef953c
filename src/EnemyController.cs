/*
 * Moves a rigidbody toward one destination at a time by writing its position and rotation each
 * frame from a coroutine rather than through forces. Speed ramps up by acceleration and down by
 * deceleration, braking once the remaining distance is within the stopping distance for the
 * current speed. SetDestination restarts that coroutine; arrival is only flagged while slowing
 * within hardStopDistance, which sets the flag callers poll through DestinationReached and raises
 * OnDestinationReached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyController : MonoBehaviour 
{
    public delegate void PathingEvent();
    public PathingEvent         OnDestinationReached;

    [HideInInspector]
    public Transform            transform;

    protected Rigidbody         _Rigidbody;
    protected EnemyAnim         _EnemyAnim;

    public float                maxMovementSpeed = 1f;
    public float                acceleration = 1f;
    public float                deceleration = 1f;
    public float                turningSpeed = 5f;
    public float                hardStopDistance = 0.1f;

    protected Vector3           _moveDirection;
    protected float             _currentSpeed;
    protected float             _desiredSpeed;
    protected Vector3           _currentVelocity;

    protected Vector3           _destination;
    protected bool              _destinationReached = true;
    protected IEnumerator       _moveToPositionRoutine;

    protected float             _walkSpeed;
    protected float             _runSpeed;
    protected bool              _running;
    protected float             _maxStoppingDistance;
    protected float             _sqrMaxStoppingDist;
    protected float             _currentStoppingDist;
    protected RaycastHit        _groundHit;
    protected float             _raycastFrequency = 0.5f;
    protected bool              _grounded = true;

    protected virtual void Awake()
    {
        transform = GetComponent<Transform>();
        
        ConfigureRigidbody();
        
        _EnemyAnim = GetComponent<EnemyAnim>();

        // Stopping distance from v squared over 2a: maxMovementSpeed 1 and deceleration 1 give
        // 0.5; walking is a quarter of full speed and running is full speed. These are fixed here,
        // so later inspector changes do not update them.
        _maxStoppingDistance = (maxMovementSpeed * maxMovementSpeed) / (2 * deceleration);
        _sqrMaxStoppingDist = _maxStoppingDistance * _maxStoppingDistance;
        _walkSpeed = maxMovementSpeed * 0.25f;
        _runSpeed = maxMovementSpeed;

        CalculateStoppingDistance();
    }

    public void SetDestination(Vector3 destination)
    {
        // Also cancels any DecelerateToStop, while _currentSpeed carries over, so retargeting
        // mid-walk keeps momentum.
        StopAllCoroutines();
        _destination = destination;
        SetDestinationReached(false);
        _moveToPositionRoutine = MoveToPositionRoutine(_destination);
        StartCoroutine(_moveToPositionRoutine);
    }

    protected virtual IEnumerator MoveToPositionRoutine(Vector3 position)
    {
        while (!_destinationReached)
        {
            _moveDirection = position - transform.position;
            _moveDirection.y = transform.position.y;

            // ProjectOnPlane drops the y component, so only the horizontal offset steers.
            RotateTowards(Vector3.ProjectOnPlane(_moveDirection, Vector3.up));
            MoveForward(position);

            yield return null;
        }
    }

    protected void MoveForward(Vector3 destination)
    {
            float dist = Vector3.Distance(_Rigidbody.position, destination);

            // Moves along the current facing, not straight at the target, so the path curves while
            // turning; inside the stopping distance the desired speed drops to 0.
            if (dist > _currentStoppingDist)
            {
                _Rigidbody.position += transform.forward * SetDesiredSpeed(_running ? _runSpeed : _walkSpeed) * Time.deltaTime;
            }
            else
            {
                _Rigidbody.position += transform.forward * SetDesiredSpeed(0) * Time.deltaTime;
            }
        // Updated after the step so the next frame brakes from the new speed.
        CalculateStoppingDistance();
    }

    public virtual void RotateTowards(Vector3 dir)
    {
        if (dir == Vector3.zero)
        {
            _EnemyAnim.Turn(0);
            return;
        }

        Quaternion fromRotation = _Rigidbody.rotation;

        Quaternion toRotation = Quaternion.LookRotation(dir);

        Quaternion deltaQuaternion = toRotation * Quaternion.Inverse(fromRotation);
        float angleToRotate;
        Vector3 axisToRotate;
        deltaQuaternion.ToAngleAxis(out angleToRotate, out axisToRotate);                                   //Do this in case if the time is too big or something and the axis flips directions, this will fix it
        angleToRotate = Quaternion.Angle(fromRotation, toRotation);
        
        // Each frame covers turningSpeed times deltaTime of the remaining turn: 5 at 0.02 seconds
        // closes 10 percent. Pitch and roll are then zeroed to keep the body upright.
        fromRotation = Quaternion.Slerp(fromRotation, toRotation, turningSpeed * Time.deltaTime);
        Vector3 desiredEulers = fromRotation.eulerAngles;
        desiredEulers.z = 0;
        desiredEulers.x = 0;
        fromRotation = Quaternion.Euler(desiredEulers);
        _Rigidbody.rotation = fromRotation;

        // Turn gets the unsigned angle from Quaternion.Angle, signed by whether the rotation axis
        // points along the body's up.
        _EnemyAnim.Turn(angleToRotate * Mathf.Sign(Vector3.Dot(transform.up, axisToRotate)));
    }

    /// <summary>
    /// Returns the next slerped rotation without applying it, flattening against the body's up and
    /// keeping pitch and roll; a zero direction returns identity rather than the current rotation.
    /// </summary>
    public Quaternion RotateTowardsNoApply(Vector3 dir)
    {
        if (dir == Vector3.zero)
        {
            _EnemyAnim.Turn(0);
            return Quaternion.identity;
        }

        Quaternion fromRotation = _Rigidbody.rotation;

        Quaternion toRotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(dir, transform.up));

        fromRotation = Quaternion.Slerp(fromRotation, toRotation, turningSpeed * Time.deltaTime);
        return fromRotation;
    }

    void CalculateStoppingDistance()
    {
        // Stopping distance scales linearly with speed: with a 0.5 maximum at speed 1, walking at
        // 0.25 brakes 0.125 out.
        float t = Mathf.InverseLerp(0f, maxMovementSpeed, _currentSpeed);
        _currentStoppingDist = Mathf.Lerp(0, _maxStoppingDistance, t);
    }

    /// <summary>
    /// Returns the speed for this frame's step. forceSpeed sets it outright; otherwise it ramps
    /// toward the target, and when slowing within hardStopDistance it marks arrival and leaves the
    /// speed to DecelerateToStop.
    /// </summary>
    public float SetDesiredSpeed(float desiredSpeed, bool forceSpeed = false)
    {
        _desiredSpeed = desiredSpeed;
        
        if(forceSpeed)
        {
            _currentSpeed = desiredSpeed;
        }
        else if (desiredSpeed >= _currentSpeed)
        {
            _currentSpeed += acceleration * Time.deltaTime;

        }
        else if (Vector3.Distance(_destination, transform.position) <= hardStopDistance)
        {
            StartCoroutine(DecelerateToStop());
            SetDestinationReached(true);
        }
        else
        {
            _currentSpeed -= deceleration * Time.deltaTime;
        }
        
        _EnemyAnim.SetMovementSpeed(Mathf.InverseLerp(0, maxMovementSpeed, _currentSpeed));
        _currentVelocity = transform.forward * _currentSpeed;

        return _currentSpeed;
    }

    IEnumerator DecelerateToStop()
    {
        // Runs after movement has ended, so it only winds the speed and animation value down;
        // InverseLerp clamps the animation value to 0 to 1.
        while (_currentSpeed > 0)
        {
            yield return new WaitForEndOfFrame();
            _currentSpeed -= deceleration * Time.deltaTime;
            _EnemyAnim.SetMovementSpeed(Mathf.InverseLerp(0, maxMovementSpeed, _currentSpeed));
            _currentVelocity = transform.forward * _currentSpeed;
        }
    }

    private void ConfigureRigidbody()
    {
        _Rigidbody = GetComponent<Rigidbody>();
        if (_Rigidbody == null)
        {
            _Rigidbody = gameObject.AddComponent<Rigidbody>();
        }
        _Rigidbody.useGravity = true;                                                       //set the rigidbody settings so this enemy's movement is accurate
        _Rigidbody.isKinematic = false;
        // Rotation is frozen for physics so only RotateTowards turns the body, while gravity still
        // acts on it.
        _Rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
    }

    public Vector3 GetVelocity()
    {
        return _currentVelocity;
    }

    void SetDestinationReached(bool val)
    {
        _destinationReached = val;
        // Arrival also zeroes the turn animation before notifying subscribers.
        if(val)
        {
            _EnemyAnim.Turn(0);
            if(OnDestinationReached != null)
            {
                OnDestinationReached();
            }
        }
    }

    public void SetRunning(bool val)
    {
        _running = val;
    }

    public bool IsRunning()
    {
        return _running;
    }

    public bool DestinationReached()
    {
        return _destinationReached;
    }

    private void OnDrawGizmosSelected()                                                             //Draw stuff when the enemy is selected in the editor but not otherwise to make it easier to edit
    {
        if(Application.isPlaying)
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawLine(transform.position, _destination);
            Gizmos.color = Color.cyan;
            Gizmos.DrawSphere(_destination, 0.2f);
        }
    }
}
