using UnityEngine;

/// <summary>
/// Goal on the signed angle an object has turned about its rotation axis. The angle is accumulated
/// between checks, so turns past 360 count (cranks). Each target is an angle; with none set, the
/// finite max (or min) rotation amount is the target, else one full turn.
/// </summary>
public class RotationAmountGoal : Goal
{
    public float[] targetAmounts;

    private RotationParameters _rotationParameters;
    private PlayerRotator _PlayerRotator;
    private float _rotationAmount;
    private Quaternion _lastRotation;

    protected override void Awake()
    {
        base.Awake();
        _PlayerRotator = GetComponent<PlayerRotator>();
        _lastRotation = transform.rotation;
        SetTargetCount(targetAmounts != null ? targetAmounts.Length : 1);
    }

    /// <summary>
    /// Called before the parameters are initialised, so the axis is read at each check.
    /// </summary>
    public void SetRotationParameters(RotationParameters parameters)
    {
        _rotationParameters = parameters;
    }

    public override bool IsSatisfied()
    {
        AccumulateRotation();
        return base.IsSatisfied();
    }

    void AccumulateRotation()
    {
        if (_PlayerRotator != null)
        {
            _rotationAmount = _PlayerRotator.GetRotationAmount();
            return;
        }
        if (_rotationParameters == null)
        {
            return;
        }

        float angle;
        Vector3 axis;
        (transform.rotation * Quaternion.Inverse(_lastRotation)).ToAngleAxis(out angle, out axis);
        if (angle > 180f)
        {
            angle -= 360f;
        }
        _rotationAmount += angle * Vector3.Dot(axis, _rotationParameters.GetRotationAxis());
        _lastRotation = transform.rotation;
    }

    public float GetRotationAmount()
    {
        return _rotationAmount;
    }

    protected override float CalculateProgress(int index)
    {
        float target = 360f;
        if (targetAmounts != null && index < targetAmounts.Length)
        {
            target = targetAmounts[index];
        }
        else if (_rotationParameters != null)
        {
            if (!float.IsInfinity(_rotationParameters.maxRotationAmount) && _rotationParameters.maxRotationAmount != 0f)
                target = _rotationParameters.maxRotationAmount;
            else if (!float.IsInfinity(_rotationParameters.minRotationAmount) && _rotationParameters.minRotationAmount != 0f)
                target = _rotationParameters.minRotationAmount;
        }

        if (Mathf.Approximately(target, 0f))
        {
            return 1f;
        }
        return _rotationAmount / target;
    }

    public override void OverrideProgress(float progress)
    {
        base.OverrideProgress(progress);
        if (Mathf.Approximately(progress, 0f))
        {
            _rotationAmount = 0f;
            _lastRotation = transform.rotation;
        }
    }
}
