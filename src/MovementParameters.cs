using System;
using UnityEngine;

/// <summary>
/// Axis and range of a mover. The movement axis is kept in the parent's space, since movers move
/// their localPosition.
/// </summary>
[Serializable]
public class MovementParameters
{
    public Axis movementAxis = Axis.X;
    public Space movementSpace = Space.Self;
    public float distanceLimit = 1f;
    public InteractionPlane interactionPlane = InteractionPlane.Lateral;

    private Vector3 _movementAxis;

    public void InitParameters(Transform t)
    {
        Vector3 worldAxis = t.GetAxisDirection(movementAxis, movementSpace);
        _movementAxis = t.parent != null ? t.parent.InverseTransformDirection(worldAxis) : worldAxis;
    }

    public Vector3 GetMovementAxis()
    {
        return _movementAxis;
    }
}
