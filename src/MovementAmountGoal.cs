using UnityEngine;

/// <summary>
/// Goal on the distance an object has moved along its movement axis from its authored start
/// (a PlayerMover's start, otherwise where the object was at Awake). Each target is a distance;
/// with none set, the mover's distanceLimit is the target.
/// </summary>
public class MovementAmountGoal : Goal
{
    public float[] targetDistances;

    private MovementParameters _movementParameters;
    private PlayerMover _PlayerMover;
    private Vector3 _startLocalPos;

    protected override void Awake()
    {
        base.Awake();
        _PlayerMover = GetComponent<PlayerMover>();
        _startLocalPos = transform.localPosition;
        SetTargetCount(targetDistances != null ? targetDistances.Length : 1);
    }

    public void SetMovementParameters(MovementParameters parameters)
    {
        _movementParameters = parameters;
    }

    public float GetDistanceMoved()
    {
        if (_movementParameters == null)
        {
            return 0f;
        }
        Vector3 start = _PlayerMover != null ? _PlayerMover.GetStartPosition() : _startLocalPos;
        // Same units as distanceLimit: the position is start + axis * distance.
        Vector3 axis = _movementParameters.GetMovementAxis();
        return Vector3.Dot(transform.localPosition - start, axis) / axis.sqrMagnitude;
    }

    protected override float CalculateProgress(int index)
    {
        float target = (targetDistances != null && index < targetDistances.Length) ? targetDistances[index]
            : (_movementParameters != null ? _movementParameters.distanceLimit : 0f);

        if (Mathf.Approximately(target, 0f))
        {
            return 1f;
        }
        return GetDistanceMoved() / target;
    }
}
