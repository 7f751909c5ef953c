/*
 * Places the object along a spline by feeding the averaged goal progress to the sibling
 * SplineFollow as its alpha. It can also turn the object to look a short way ahead along the
 * curve.
 */
using UnityEngine;

[RequireComponent(typeof(SplineFollow))]
public class SplineConnectedObject : ConnectedObject {

    private SplineFollow _SplineFollow;
    public bool faceForwardAlongSpline = true;

    protected override void Awake()
    {
        base.Awake();
        _SplineFollow = GetComponent<SplineFollow>();
        // Sets the first target's weight to 1. The look-ahead below also reads only that target.
        _SplineFollow.Targets[0].Weight = 1;
    }

    protected override void OnProgressUpdated(Goal g, float progress)
    {
        base.OnProgressUpdated(g, progress);
        _SplineFollow.Alpha = _totalProgress;
        _SplineFollow.MoveAlongSpline();
        if (faceForwardAlongSpline) {
            // Example: a curve 0 length of 6 turns the 0.3 look-ahead distance into an alpha delta
            // of 0.05. The target's offset and modifier are then applied as for the position.
            float offsetAmount = _totalProgress + ConvertDistanceToAlphaDelta(0.3f, _SplineFollow.Targets[0].shape);
            offsetAmount = (offsetAmount + _SplineFollow.Targets[0].offset) * _SplineFollow.Targets[0].modifier;
            Vector3 lookAhead = _SplineFollow.Targets[0].shape.transform.TransformPoint(_SplineFollow.Targets[0].shape.InterpCurve3D(0, offsetAmount, true));
            transform.LookAt(lookAhead);
        }

    }
    float ConvertDistanceToAlphaDelta(float distance, MegaShape spline)
    {
        if (spline == null) {
            // Without a spline no look-ahead is added.
            return 0;
        }
        return distance / spline.GetCurveLength(0);
    }
}
