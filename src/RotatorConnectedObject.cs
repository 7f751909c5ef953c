/*
 * Rotates an object as the averaged goal progress changes, either about a world or local axis or
 * between two explicit rotations. After the base setup, Awake resolves the axis and computes the
 * start and end rotations. Where the end is the authored rotation, it also puts the object at its
 * start. Each progress update either slerps between the two rotations, or applies only the change
 * in progress since the last update as an incremental turn.
 */
using UnityEngine;

public class RotatorConnectedObject : ConnectedObject {
    
    public Space rotationSpace;
    public Axis rotationAxis;
    
    [Header("Current rotations is:")]
    public RotatorOptions rotatorOptions;
    [EasyEditor.Visibility("rotatorOptions", RotatorOptions.StartingRotation)]
    public float rotateByAngles;
    [EasyEditor.Visibility("rotatorOptions", RotatorOptions.EndingRotation)]
    public float rotateByAnglesToGetHere;
    [EasyEditor.Visibility("rotatorOptions", RotatorOptions.None)]
    public Vector3 startRotation;
    [EasyEditor.Visibility("rotatorOptions", RotatorOptions.None)]
    public Vector3 endRotation;

    private Quaternion _startRot;
    private Quaternion _endRot;
    private Vector3 _rotationAxis;
    private float _lastProgress;

    protected override void Awake()
    {
        base.Awake();
        _rotationAxis = CalculateAxis();
        CalculateStartAndEndRotations();
    }

    protected override void OnProgressUpdated(Goal g, float progress)
    {
        // Captured before the base call updates _totalProgress, so it holds the previous total.
        _lastProgress = _totalProgress;
        base.OnProgressUpdated(g, progress);
        if (rotatorOptions == RotatorOptions.None) {
            // Explicit start and end rotations need not share the rotation axis, so they are blended.
            transform.rotation = Quaternion.Slerp(_startRot, _endRot, _totalProgress);
        }
        else {
            // Example: with rotateByAngles 90, progress moving from 0.2 to 0.5 turns the object by
            // 27 degrees about the axis. Moving progress back turns it the other way by the same
            // rule.
            transform.rotation = Quaternion.AngleAxis((rotatorOptions == RotatorOptions.EndingRotation ? rotateByAnglesToGetHere : rotateByAngles) * (_totalProgress - _lastProgress), CalculateAxis()) * transform.rotation;
        }
    }

    Vector3 CalculateAxis()
    {
        if (rotationSpace == Space.World) {
            switch (rotationAxis) {
                case Axis.X:
                    return Vector3.right;
                case Axis.Y:
                    return Vector3.up;
                case Axis.Z:
                    return Vector3.forward;
            }
        }
        else {
            switch (rotationAxis) {
                case Axis.X:
                    return transform.right;
                case Axis.Y:
                    return transform.up;
                case Axis.Z:
                    return transform.forward;
            }
        }
        // Fallback for an axis value that matches no case.
        return Vector3.up;
    }

    void CalculateStartAndEndRotations()
    {
        switch (rotatorOptions) {
            case RotatorOptions.StartingRotation:
                _startRot = transform.rotation;
                _endRot = Quaternion.AngleAxis(rotateByAngles, _rotationAxis) * _startRot;
                break;
            case RotatorOptions.EndingRotation:
                _endRot = transform.rotation;
                // The object is turned back by the angle, so full progress returns it to its
                // authored rotation.
                _startRot = Quaternion.AngleAxis(-rotateByAnglesToGetHere, _rotationAxis) * _endRot;
                transform.rotation = _startRot;
                break;
            case RotatorOptions.None:
                _startRot = Quaternion.Euler(startRotation);
                _endRot = Quaternion.Euler(endRotation);
                // The object starts at the explicit start rotation, so zero progress matches it.
                transform.rotation = _startRot;
                break;
        }
    }

    public enum RotatorOptions
    {
        StartingRotation,
        EndingRotation,
        None
    }
}
