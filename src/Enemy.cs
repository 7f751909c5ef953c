/*
 * Drives an enemy through patrol, chase and attack states, moving it only by giving destinations
 * to an EnemyController and polling its DestinationReached flag. SetState stops every coroutine
 * and repeating invoke on this component before starting the new state's work, so the looping
 * state routines rely on it to end them. In Patrol and ReturnToPatrol a timed CheckForKid enters
 * Aggro by sight or hearing; ChaseRoutine re-aims at the kid every quarter second and TryToAttack
 * switches to Attacking when close enough. Patrol progress lives in _patrolWaypointIndex and its
 * direction flag, shared by the patrol, return and start-position code.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EasyEditor;

public class Enemy : MonoBehaviour 
{
    /// <summary>
    /// Hides the inherited transform with a field filled in Awake; it stays null in edit mode,
    /// which is why OnDrawGizmosSelected fetches its own.
    /// </summary>
    [HideInInspector]
    public Transform                transform;

    public enum State               { None, Wander, Patrol, Aggro, Attacking, ReturnToPatrol }
    public enum PatrolDirection     { Forward, Reverse }

    public NPCType                  npcType;
    public State                    startingState;

    [Inspector(group = "Patrol Settings")]
    [Message(messageType = MessageType.Info, text = "Assign a patrol path to access more settings.", method = "DoesntHavePatrolPath")]
    public PatrolPath       patrolPath;
    [Visibility(method = "HasPatrolPath")]
    [Tooltip("If set to true, when the enemy reaches the end of the path, they will loop back around to the beginning of the path.")]
    public bool             loopPath;
    [BeginHorizontal]
    [Visibility(method = "HasPatrolPath")]
    public float            minPauseTime;
    [EndHorizontal]
    [Visibility(method = "HasPatrolPath")]
    public float            maxPauseTime = 1f;
    [Visibility(method = "HasPatrolPath")]
    public bool             startOnWaypoint = true;
    [Visibility("HasPatrolPathAndStartOnWaypoint")]
    [Message(messageType = MessageType.Warning, text = "Waypoint index is too high for number of waypoints in patrol path. Enemy will start on last waypoint.", method = "StartingWaypointIndexTooHigh")]
    [Message(messageType = MessageType.Warning, text = "Starting waypoint index cannot be less than zero. Enemy will start on the first waypoint.", method = "StartingWaypointIndexNegative")]
    public int              startingWaypointIndex;
    [Visibility("HasPatrolPathAndStartOnWaypoint")]
    public PatrolDirection  startPatrolDirection;
    [Tooltip("Can this enemy's path potentially be blocked while it's patrolling?")]
    public bool             pathCanBeBlocked;

    private EnemyController _EnemyController;
    private EnemyAnim       _EnemyAnim;

    private IEnumerator     _patrolRoutine;
    private IEnumerator     _returnToPatrolRoutine;
    private IEnumerator     _chaseRoutine;
    private IEnumerator     _moveToPosition;

    private State           _currentState;
    private RaycastHit      _hit;

    /// <summary>
    /// Index of the waypoint currently being walked to, not the one last reached; chasing leaves it
    /// untouched.
    /// </summary>
    private int             _patrolWaypointIndex;
    /// <summary>
    /// Waypoint the current leg starts from, recorded by SetPatrolWaypointIndex; the distance
    /// raycast in PatrolRoutine fires from it.
    /// </summary>
    private int             _previousIndex;
    private bool            _patrolWaypointIndexIncrementing = true;
    private float           _wallCheckFrequency = 0.5f;
    private float           _minCheckForKidTime = 0.25f;
    private float           _maxCheckForKidTime = 0.5f;
    public LayerMask        _wallCheckMask;
    public float            _wallCheckDistance = 1.5f;
    private bool            _patrolPathBlocked;
    private Collider        _wallDetectedFromDistance;
    /// <summary>
    /// Collider hit on the previous wall check, or null after a miss; a repeat hit on it no longer
    /// counts as blocking.
    /// </summary>
    private Collider        _lastHitWall;
    private RaycastHit      _wallHit;
    private Vector3         _lateralDirectionToNextWaypoint;

    private float           _sqrAggroRadius;
    /// <summary>
    /// Starts at infinity so TryToAttack keeps waiting until a real distance has been measured.
    /// </summary>
    private float           _sqrDistToKid = Mathf.Infinity;
    private float           _sqrHearingRadius;
    private float           _halfViewAngle;
    private float           _kidPosUpdateTime = 0.25f;
    private float           _aggroTimeoutTime = 2.0f;

    private float           _checkForKidTime;
    private Vector3         _vectorToKid;
    private float           _forwardAngleToKid;
    private float           _lastKidSightedTime;

    [Inspector(group = "Aggro Settings")]
    public float    aggroRadius = 5f;
    public float    hearingRadius = 2f;
    [Range(0f,360)]
    public float    viewAngle = 120f;
    public float    attackRadius = 1.5f;
    private float   _sqrAttackRadius;

    //Do this so the Enemy can be started in inactive on the scene and then reset...this is mainly to fix the patrolling bug that can occur
    protected virtual void Awake()
    {
        transform           = GetComponent<Transform>();

        _EnemyController    = GetComponentInChildren<EnemyController>();
        _EnemyAnim          = GetComponent<EnemyAnim>();

        // Radii are squared once so checks can compare against sqrMagnitude without a square root,
        // e.g. aggroRadius 5 gives 25; they are read only here, so inspector edits during play
        // have no effect.
        _sqrAggroRadius     = aggroRadius * aggroRadius;
        _sqrHearingRadius   = hearingRadius * hearingRadius;
        _halfViewAngle      = viewAngle / 2;
        _sqrAttackRadius    = attackRadius * attackRadius;

        // Each enemy draws its own detection interval between 0.25 and 0.5 seconds once, which
        // spreads the CheckForKid calls of different enemies apart.
        _checkForKidTime    = UnityEngine.Random.Range(_minCheckForKidTime, _maxCheckForKidTime);
    }

    protected virtual void OnEnable()
    {
        // _currentState starts as None, so the first enable with a real starting state also snaps
        // to the start waypoint, as does a re-enable after the state has moved away from it.
        if(_currentState != startingState)
        {
            InitPosition();
        }

        SetState(startingState);
    }

    protected virtual void OnDisable()
    {
        CancelInvoke();
    }

    protected virtual void Start()
    {
        InitPosition();
    }

    /// <summary>
    /// Puts the enemy on its clamped start waypoint, then advances the index once so it faces the
    /// next one. With 4 waypoints, start 3 and Forward on a non-looping path, the advance gives 4,
    /// which bounces to 2 reversed; a looping path wraps to 0. Without a path or with
    /// startOnWaypoint off, nothing changes.
    /// </summary>
    private void InitPosition()
    {
        if(patrolPath != null)
        {
            if(startOnWaypoint)
            {
                int waypointToUse = startingWaypointIndex;

                if(startingWaypointIndex < 0)
                {
                    waypointToUse = 0;
                }
                else if(startingWaypointIndex >= patrolPath.waypoints.Length)
                {
                    waypointToUse = patrolPath.waypoints.Length - 1;
                }

                // A null waypoint logs and returns before the index or position is touched.
                if(patrolPath.waypoints[waypointToUse] == null)
                {
                    Debug.LogError("The waypoint this enemy is trying to start on is null.");
                    return;
                }

                _patrolWaypointIndex = waypointToUse;
                _patrolWaypointIndexIncrementing = startPatrolDirection == PatrolDirection.Forward;

                transform.position = patrolPath.waypoints[waypointToUse].position;
                IncrementPatrolWaypointIndex();
                transform.rotation = Quaternion.LookRotation(patrolPath.waypoints[_patrolWaypointIndex].position - transform.position, Vector3.up);
            }
        }
    }

    #region State Routines
    IEnumerator WanderRoutine()
    {
        yield return null;
    }

    IEnumerator PatrolRoutine()
    {
        while(true)                                                                             //This will run as long as the Enemy are patrolling
        {
            _moveToPosition = MoveToPosition(patrolPath.waypoints[_patrolWaypointIndex].position);

            if(pathCanBeBlocked)
            {
                // Horizontal offset of the whole leg, reused by CheckForWall as the direction to
                // probe while walking.
                _lateralDirectionToNextWaypoint = Vector3.ProjectOnPlane(patrolPath.waypoints[_patrolWaypointIndex].position - patrolPath.waypoints[_previousIndex].position, Vector3.up);

                // Looks along the leg from 1 unit above its start waypoint, reaching 1.5 times its
                // length, to learn in advance which wall, if any, lies across it.
                _patrolPathBlocked = Physics.Raycast(patrolPath.waypoints[_previousIndex].position + Vector3.up, _lateralDirectionToNextWaypoint, out _wallHit, _lateralDirectionToNextWaypoint.magnitude * 1.5f, _wallCheckMask);
                Debug.DrawRay(patrolPath.waypoints[_previousIndex].position + Vector3.up, _lateralDirectionToNextWaypoint * 1.5f, _patrolPathBlocked ? Color.red : Color.green, 2f);
                if(_patrolPathBlocked)
                {
                    _wallDetectedFromDistance = _wallHit.collider;
                }
                else
                {
                    _wallDetectedFromDistance = null;
                }

                StartCoroutine(_moveToPosition);                                                //This calls moving to a waypoint location and waits until the enemy gets there

                while(!_EnemyController.DestinationReached())
                {
                    yield return StartCoroutine(CheckForWall());

                    // On a blocked path the direction flips before the index advances, so the
                    // enemy turns back toward the waypoint it came from: heading forward from 1 to
                    // 2, the flip makes the next target 1.
                    if(_patrolPathBlocked)
                    {
                        _patrolWaypointIndexIncrementing = !_patrolWaypointIndexIncrementing;
                        break;
                    }
                }
            }
            else
            {
                yield return StartCoroutine(_moveToPosition);
            }

            // A turn-back skips the pause; a normal arrival waits a random time between
            // minPauseTime and maxPauseTime.
            if(!_patrolPathBlocked)
            {
                yield return new WaitForSeconds(UnityEngine.Random.Range(minPauseTime, maxPauseTime));
            }

            IncrementPatrolWaypointIndex();
        }
    }

    IEnumerator ReturnToPatrolRoutine()
    {
        // Heads for the patrol target that was active when the chase began, then hands back to
        // Patrol; since _currentState is now ReturnToPatrol, that call enters Patrol directly.
        _EnemyController.SetDestination(patrolPath.waypoints[_patrolWaypointIndex].position);

        while(!_EnemyController.DestinationReached())
        {
            yield return null;
        }

        SetState(State.Patrol);
    }

    /// <summary>
    /// Probes ahead every half second, 1 unit above the enemy and _wallCheckDistance long, along
    /// the leg's direction rather than the enemy's facing.
    /// </summary>
    IEnumerator CheckForWall()
    {
        yield return new WaitForSeconds(_wallCheckFrequency);

        _patrolPathBlocked = false;

        _patrolPathBlocked = Physics.Raycast(transform.position + Vector3.up, _lateralDirectionToNextWaypoint, out _wallHit, _wallCheckDistance, _wallCheckMask);
        Debug.DrawRay(transform.position + Vector3.up, _lateralDirectionToNextWaypoint.normalized * _wallCheckDistance, _patrolPathBlocked ? Color.red : Color.green, _wallCheckFrequency);
        if(_patrolPathBlocked)
        {
            // A wall not already seen from the leg's start gets a 2 second threaten before the
            // result is used.
            if(_wallHit.collider != _wallDetectedFromDistance)
            {
                //workaround for getting the door to blow up
                yield return StartCoroutine(_EnemyAnim.ThreatenForDuration(2f));                                  
            }

            // Only the first of a run of consecutive hits on the same collider blocks; later hits
            // pass until a miss resets _lastHitWall to null.
            if(_wallHit.collider == _lastHitWall)
            {
                _patrolPathBlocked = false;
            }
            
            _lastHitWall = _wallHit.collider;
        }
        else
        {
            _lastHitWall = null;
        }
    }

    IEnumerator MoveToPosition(Vector3 position)
    {
        _EnemyController.SetDestination(position);

        while(!_EnemyController.DestinationReached())
        {
            yield return null;
        }
    }
    #endregion

    IEnumerator ChaseRoutine()
    {
        // Runs alongside the chase and ends it by switching to Attacking; SetState's
        // StopAllCoroutines also stops it if the chase times out first.
        StartCoroutine(TryToAttack());
        _lastKidSightedTime = Time.time;
        _EnemyController.SetDestination(Kid.instance.transform.position);
        // Computed once at the start of the chase, so later targets keep approaching along this
        // first direction.
        Vector3 lateralDirectionToKid = (Kid.instance.transform.position - transform.position).normalized;

        while(true)
        {
            yield return new WaitForSeconds(_kidPosUpdateTime);
            yield return new WaitForEndOfFrame();

            // Only line of sight refreshes the timer here; hearing counts solely in CheckForKid,
            // which does not run during Aggro.
            if(CanSeeKid())
            {
                _lastKidSightedTime = Time.time;
            }

            if(Time.time - _lastKidSightedTime >= _aggroTimeoutTime)                           //Do this so they stop chasing you after you hide from them
            {
                SetState(startingState);
            }
            else
            {
                // Stops short by attackRadius along the initial direction: attackRadius 1.5, kid
                // at (10,0,0) and a chase begun from the origin give a target of (8.5,0,0).
                _EnemyController.SetDestination(Kid.instance.transform.position - (lateralDirectionToKid * attackRadius));
            }
        }
    }

    IEnumerator TryToAttack()
    {
        // Needs a squared distance within attackRadius squared and a height gap of at most 1: with
        // attackRadius 1.5, a kid 1.2 away on the same level triggers the attack, one on a ledge
        // 1.5 higher does not.
        while(_sqrDistToKid > _sqrAttackRadius || Mathf.Abs( Kid.instance.transform.position.y - transform.position.y ) > 1f)
        {
            yield return new WaitForEndOfFrame();

            _sqrDistToKid = Kid.instance.transform.position.SquareDistance(transform.position);
        }

        SetState(State.Attacking);
    }

    #region Kid Detection
    void CheckForKidLoop()
    {
        // First call is immediate; SetState's CancelInvoke ends the schedule, so each state that
        // wants detection starts it again.
        InvokeRepeating("CheckForKid", 0, _checkForKidTime);
    }

    void CheckForKid()
    {
        _vectorToKid = Kid.instance.transform.position - transform.position;
        _sqrDistToKid = _vectorToKid.sqrMagnitude;
        // The aggro radius caps both checks, so a hearingRadius above aggroRadius has no extra
        // reach.
        if(_sqrDistToKid > _sqrAggroRadius)
        {
            return;
        }

        _forwardAngleToKid = Vector3.Angle(Kid.instance.transform.position - transform.position, transform.forward);
        if(_forwardAngleToKid < _halfViewAngle)
        {
            if(CanSeeKid())
            {
                SetState(State.Aggro);
                return;
            }
        }
        
        // Hearing needs no line of sight: with hearing radius 2, a kid 1.5 away behind a wall or
        // out of view still triggers Aggro.
        if(_sqrDistToKid < _sqrHearingRadius)
        {
            SetState(State.Aggro);
        }
    }

    bool CanSeeKid()
    {
        // The ray is flattened and cast 1 unit up with the default raycast layers; it succeeds
        // only if the first collider hit sits on the kid's own GameObject.
        Vector3 vectorToKid = Vector3.ProjectOnPlane(Kid.instance.transform.position - transform.position, Vector3.up);
        bool hitSomething = Physics.Raycast(transform.position + Vector3.up, vectorToKid, out _hit, vectorToKid.magnitude);
        Debug.DrawLine(transform.position + Vector3.up, transform.position + vectorToKid, Color.cyan, _checkForKidTime);

        return hitSomething && _hit.collider.gameObject == Kid.instance.gameObject;                                 //Check to see if the raycast hit the Kid
    }
    #endregion

    /// <summary>
    /// Stops routines, repositions, resets animation and re-enters the starting state;
    /// CheckForKidLoop comes last because SetState's CancelInvoke would cancel an earlier one, and
    /// it runs whatever the starting state is.
    /// </summary>
    public virtual void ResetObject()
    {
        StopAllCoroutines();
        InitPosition();
        _EnemyAnim.ResetAnimations();
        SetState(startingState);
        CheckForKidLoop();
    }

    public void SetState(State state)
    {
        // Clearing every coroutine and invoke here is what ends the previous state's loops; the
        // patrol and chase loops never exit on their own.
        StopAllCoroutines();
        CancelInvoke();                                                                             //make sure all repeating methods are cancelled

        // Leaving a chase for Patrol goes through ReturnToPatrol first, so the enemy walks back to
        // its patrol target before resuming.
        if(state == State.Patrol && _currentState == State.Aggro)
        {
            _currentState = State.ReturnToPatrol;
        }
        else
        {
            _currentState = state;
        }

        switch(_currentState)
        {
            case State.None:
                break;
            case State.Patrol:
                CheckForKidLoop();
                _EnemyController.SetRunning(false);
                _patrolRoutine = PatrolRoutine();      //This routine sets destinations for the current path indefinitely until it is exited
                StartCoroutine(_patrolRoutine);
                break;
            case State.ReturnToPatrol:
                Kid.instance.RemoveChaser();
                CheckForKidLoop();
                _EnemyController.SetRunning(false);
                _returnToPatrolRoutine = ReturnToPatrolRoutine();       //This routine walks back to the point on the patrol path at which it started chasing the Player
                StartCoroutine(_returnToPatrolRoutine);
                break;
            case State.Wander:
                _EnemyController.SetRunning(false);
                break;
            case State.Aggro:
                Kid.instance.AddChaser();
                _EnemyController.SetRunning(true);
                _chaseRoutine = ChaseRoutine();
                StartCoroutine(_chaseRoutine);
                break;
            case State.Attacking:
                // Stops the controller's movement and deceleration routines and forces speed to 0
                // at once, so the enemy halts where it is.
                _EnemyController.StopAllCoroutines();
                _EnemyController.SetDesiredSpeed(0, true);
                _EnemyAnim.Attack();
                break;
            default:
                break;
        }
    }

    #region Patrol Path Navigation
    private void IncrementPatrolWaypointIndex()
    {
        if(_patrolWaypointIndexIncrementing)
        {
            SetPatrolWaypointIndex(_patrolWaypointIndex + 1);
        }
        else
        {
            SetPatrolWaypointIndex(_patrolWaypointIndex - 1);
        }
    }

    //returns the index from the current starting index that the path should be going in
    private int GetNextPatrolWaypointIndex(int startingIndex, PatrolDirection direction)
    {
        // Predicts the next target for the editor arrow without changing state, using the
        // non-looping bounce regardless of loopPath: with 4 waypoints, index 3 Forward gives 2 and
        // index 0 Reverse gives 1.
        int index = startingIndex;

        if(index >= patrolPath.waypoints.Length)
        {
            index = patrolPath.waypoints.Length - 1;
        }
        else if( index < 0 )
        {
            index = 0;
        }

        if(direction == PatrolDirection.Forward)
        {
            if(index + 1 >= patrolPath.waypoints.Length || index + 1 < 0)
            {
                return patrolPath.waypoints.Length - 2;
            }
            else
            {
                return startingIndex + 1;
            }
        }
        else
        {
            if( index - 1 < 0 )
            {
                return 1;
            }
            else
            {
                return index - 1;
            }
        }
    }

    /// <summary>
    /// Looping paths wrap at the ends. Non-looping paths reverse direction, e.g. 4 on a 4-point
    /// path becomes 2 with decrementing set, as -1 becomes 1.
    /// </summary>
    private void SetPatrolWaypointIndex(int val)
    {
        // Expects val at most one step outside 0..Length-1, as IncrementPatrolWaypointIndex
        // supplies; the old index becomes _previousIndex for the leg's start. Looping on 4
        // waypoints, 4 wraps to 0 and -1 to 3.
        _previousIndex = _patrolWaypointIndex;
        if(loopPath)                //If the path is looped:
        {
            if (val > (patrolPath.waypoints.Length - 1))
            {
                _patrolWaypointIndex = 0;
            }
            else if (val < 0)
            {
                _patrolWaypointIndex = patrolPath.waypoints.Length - 1;
            }
            else
            {
                _patrolWaypointIndex = val;
            }
        }
        else                        //If the path is a ping-pong or Reverse
        {
            if (val > (patrolPath.waypoints.Length - 1))
            {
                _patrolWaypointIndexIncrementing = false;
                _patrolWaypointIndex = val - 2;
            }
            else if (val < 0)
            {
                _patrolWaypointIndexIncrementing = true;
                _patrolWaypointIndex = 1;
            }
            else
            {
                _patrolWaypointIndex = val;
            }
        }
    }
    #endregion

    private void OnDestinationReached()
    {
        
    }

    private void OnDrawGizmosSelected()                                                             //Draw stuff when the enemy is selected in the editor but not otherwise to make it easier to edit
    {
        Transform transform = GetComponent<Transform>();

        if(!Application.isPlaying)
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawRay(transform.position + Vector3.up, transform.forward * _wallCheckDistance);

        }

        #region Draw Path
        if(!HasPatrolPath())
        {
            return;
        }

        if(!startOnWaypoint)
        {
            return;
        }
        
        int index = startingWaypointIndex;
        if (startingWaypointIndex < 0)
        {
            index = 0;
        }
        else if (startingWaypointIndex >= patrolPath.waypoints.Length)
        {
            index = patrolPath.waypoints.Length - 1;
        }

        if (patrolPath.waypoints[index] != null)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(patrolPath.waypoints[index].position, 0.2f);
            Vector3 direction = (patrolPath.waypoints[GetNextPatrolWaypointIndex(startingWaypointIndex, startPatrolDirection)].position - patrolPath.waypoints[index].position) * 0.25f;
            DrawArrow.ForGizmo(patrolPath.waypoints[index].position + (Vector3.up * 0.2f), direction, 0.25f, 20f);
        }
        #endregion
    }

    #region EasyEditor Checks
    /// <summary>
    /// These checks are found by name through the EasyEditor attribute strings above, so renaming
    /// one breaks its inspector link.
    /// </summary>
    bool HasPatrolPath()
    {
        return patrolPath != null;
    }

    bool HasPatrolPathAndStartOnWaypoint()
    {
        return HasPatrolPath() && startOnWaypoint;
    }

    bool DoesntHavePatrolPath()
    {
        return patrolPath == null;
    }

    bool StartingWaypointIndexTooHigh()
    {
        if(!HasPatrolPath())
        {
            return false;
        }
        return startOnWaypoint && startingWaypointIndex >= patrolPath.waypoints.Length;
    }

    bool StartingWaypointIndexNegative()
    {
        if (!HasPatrolPath())
        {
            return false;
        }
        return startOnWaypoint && startingWaypointIndex < 0;
    }
    #endregion
}
