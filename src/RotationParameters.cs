using System;
using UnityEngine;

/// <summary>
/// Axis and limits of a rotator. The limits are angles from the start and may be infinite.
/// GetRotationAxis is a world direction.
/// </summary>
[Serializable]
public class RotationParameters
{
    public Axis rotationAxis = Axis.Y;
    public Space rotationSpace = Space.Self;
    public float minRotationAmount = 0f;
    public float maxRotationAmount = 90f;

    private Transform _transform;

    public void InitParameters(Transform t)
    {
        _transform = t;
    }

    public Vector3 GetRotationAxis()
    {
        if (_transform == null)
        {
            return Vector3.zero;
        }
        return _transform.GetAxisDirection(rotationAxis, rotationSpace);
    }
}
