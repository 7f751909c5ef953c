/*
 * Moves an object's local position as the averaged goal progress goes from 0 to 1, either along a
 * straight line or through a chain of waypoints. After the base setup, Awake precomputes the start
 * and end points, or the waypoint positions with their progress thresholds, all in parent space.
 * Each progress update lerps the position from those cached values. Editor gizmos draw the path,
 * using the cached values while playing and the inspector values otherwise.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class MoverConnectedObject : ConnectedObject {

    public MovementType movementType;

    [EasyEditor.Inspector(group = "Directional Movement Settings")]
    public Space movementSpace;
    [EasyEditor.Visibility("useMovementAmount", true)]
    public Axis movementAxis;
    [EasyEditor.Visibility("useMovementAmount", true)]
    public float movementAmount;
    [EasyEditor.Visibility("useMovementAmount", false)]
    public Vector3 startPos;
    [EasyEditor.Visibility("useMovementAmount", false)]
    public bool startPosIsCurrentPosition = true;
    [EasyEditor.Visibility("useMovementAmount", false)]
    public Vector3 endPos;
    private Vector3 _startPos;
    private Vector3 _endPos;
    private Vector3 _movementAxis;
    
    /// <summary>
    /// Chooses between an axis and distance measured from the current position, and explicit start
    /// and end positions.
    /// </summary>
    public bool useMovementAmount = true;

    [EasyEditor.Inspector(group = "Waypoint Movement Settings")]
    public Transform[] waypoints;
    private Vector3[] _waypoints;
    private float[] _thresholds;
    private float _incrementAmount;

    protected override void Awake()
    {
        base.Awake();
        switch (movementType)
        {
            case MovementType.Directional:
                if (useMovementAmount)
                {
                    // The axis is turned into parent space because movement is applied to
                    // localPosition; at the scene root that is world space.
                    _movementAxis = transform.GetAxisDirection(movementAxis, movementSpace);
                    if (transform.parent != null)
                    {
                        _movementAxis = transform.parent.InverseTransformDirection(_movementAxis);
                    }
                    _startPos = transform.localPosition;
                    // Example: movementAmount 2 along a parent-space axis of (0,1,0), starting
                    // from (1,0,0), gives an end of (1,2,0).
                    _endPos = transform.localPosition + _movementAxis * movementAmount;
                }
                else
                {
                    if (startPosIsCurrentPosition)
                    {
                        _startPos = transform.localPosition;
                    }
                    else
                    {
                        _startPos = startPos;
                    }
                    // endPos is used as given and is treated as a local position by the lerp.
                    _endPos = endPos;
                }
                break;
            case MovementType.Waypoint:
                // Slot 0 holds the starting local position, so N waypoints give N+1 points and N
                // equal segments.
                _waypoints = new Vector3[waypoints.Length + 1];
                _waypoints[0] = transform.localPosition;
                _thresholds = new float[_waypoints.Length];
                _thresholds[0] = 0f;
                // Example: 4 waypoints give an increment of 0.25 and thresholds of 0, 0.25, 0.5,
                // 0.75 and 1.
                _incrementAmount = 1f / waypoints.Length;
                for (int i = 1; i < _waypoints.Length; i++)
                {
                    // Waypoint world positions are converted into parent space to match
                    // localPosition. At the scene root they are kept in world space.
                    if (transform.parent == null)
                    {
                        _waypoints[i] = waypoints[i - 1].position;
                    }
                    else
                    {
                        _waypoints[i] = transform.parent.InverseTransformPoint(waypoints[i - 1].position);
                    }
                    
                    _thresholds[i] = _incrementAmount * i;
                }
                break;
        }
    }

    protected override void OnProgressUpdated(Goal g, float progress)
    {
        base.OnProgressUpdated(g, progress);
        switch (movementType)
        {
            case MovementType.Directional:
                // Vector3.Lerp clamps progress outside 0 to 1, so the object stays between the two
                // ends.
                transform.localPosition = Vector3.Lerp(_startPos, _endPos, _totalProgress);
                break;
            case MovementType.Waypoint:
                // Example: 2 waypoints give an increment of 0.5. A progress of 0.75 floors to
                // segment 1, which lerps between _waypoints[1] and _waypoints[2].
                int currentWaypoint = Mathf.FloorToInt(_totalProgress / _incrementAmount);
                // At a progress of exactly 1 the index equals waypoints.Length, so the position is
                // left where the previous update put it.
                if (currentWaypoint < waypoints.Length)
                {
                    // Remaps the total progress inside the segment's thresholds.
                    transform.localPosition = Vector3.Lerp(_waypoints[currentWaypoint], _waypoints[currentWaypoint + 1], MathHelpers.Remap01(_totalProgress, _thresholds[currentWaypoint], _thresholds[currentWaypoint + 1]));
                }
                break;
        }
    }

    void OnDrawGizmosSelected()
    {
        // Reads the transform directly rather than relying on the field that Awake fills.
        Transform _transform = GetComponent<Transform>();
        switch (movementType)
        {
            case MovementType.Directional:
                // In play mode the cached points are drawn. Otherwise the path is previewed from
                // the inspector values.
                if (Application.isPlaying)
                {
                    Gizmos.color = Color.yellow;
                    Gizmos.DrawSphere(_startPos, .2f);
                    Gizmos.color = Color.green;
                    if (useMovementAmount)
                    {
                        Gizmos.DrawLine(_startPos, _startPos + _movementAxis * movementAmount);
                        Gizmos.color = Color.yellow;
                        Gizmos.DrawSphere(_startPos + _movementAxis * movementAmount, .2f);
                    }
                    else {
                        Gizmos.DrawLine(_startPos, endPos);
                        Gizmos.color = Color.yellow;
                        Gizmos.DrawSphere(endPos, .2f);
                    }
                }
                else {
                    Gizmos.color = Color.green;
                    if (useMovementAmount) {
                        Gizmos.DrawLine(_transform.position, _transform.position + (_transform.GetAxisDirection(movementAxis, movementSpace) * movementAmount));
                        Gizmos.color = Color.yellow;
                        Gizmos.DrawSphere(_transform.position + _transform.GetAxisDirection(movementAxis, movementSpace) * movementAmount, .2f);
                    }
                    else {
                        if (startPosIsCurrentPosition) {
                            Gizmos.DrawLine(_transform.position, endPos);
                            Gizmos.color = Color.yellow;
                            Gizmos.DrawSphere(endPos, .2f);
                        }
                        else {
                            Gizmos.DrawLine(startPos, endPos);
                            Gizmos.color = Color.yellow;
                            Gizmos.DrawSphere(endPos, .2f);
                        }
                    }
                }
                break;
            case MovementType.Waypoint:
                // The first segment runs from the object itself to the first waypoint. Null
                // waypoints are skipped when drawing.
                if (waypoints[0] != null) {
                    Gizmos.color = Color.green;
                    Gizmos.DrawLine(_transform.position, waypoints[0].position);
                }
                for (int i = 0; i < waypoints.Length; i++) {
                    if (waypoints[i] != null) {
                        if (i + 1 < waypoints.Length && waypoints[i + 1] != null) {
                            Gizmos.color = Color.green;
                            Gizmos.DrawLine(waypoints[i].position, waypoints[i + 1].position);
                            
                        }
                        
                        Gizmos.color = Color.yellow;
                        Gizmos.DrawSphere(waypoints[i].position, .2f);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Selects which Awake setup and which progress mapping are used.
    /// </summary>
    public enum MovementType
    {
        Directional,
        Waypoint
    }
}
