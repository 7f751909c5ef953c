/*
 * Spins the object about a configured axis while the kid interacts. It stops once a
 * rotation-amount goal is met, and never stops if there is no goal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class KidRotator : KidInteractiveObject
{
    RotationAmountGoal _RotationGoal;

    public RotationParameters rotationParameters;

    // PUZZLE CONFIG
    public int rotationDirection = 1;
    float _rotationSpeed = 200.0f;

    protected override void Awake()
    {
        base.Awake();

        if (HasGoal())
        {
            // Throws if the goal is not a RotationAmountGoal.
            _RotationGoal = (RotationAmountGoal)_Goal;
            _RotationGoal.SetRotationParameters(rotationParameters);
        }

        rotationParameters.InitParameters(transform);
    }
    
    protected override IEnumerator InteractionLoop()
    {
        // NOTE: Doesn't play reverseInteractionAnimation... I don't think there are any instances with one
        StartCoroutine(Kid.instance.Interact(interactionAnimation));

        while (HasGoal() ? !_Goal.IsSatisfied() : true)
        {
            yield return new WaitForEndOfFrame();
            // The speed is in degrees per second, and only the sign of rotationDirection counts: 0
            // counts as positive, since Mathf.Sign(0) is 1. At 60 fps this is about 3.3 degrees a
            // frame. Premultiplying turns the object about the axis in world space.
            transform.rotation = Quaternion.AngleAxis(_rotationSpeed * Mathf.Sign(rotationDirection) * Time.deltaTime, rotationParameters.GetRotationAxis()) * transform.rotation;
        }
    }
}
