/*
 * Shows a particle ring around a rotating object to hint at how far it can turn, through one
 * static instance. MatchRotatorBounds reparents the emitter beside the rotator, sets its radius
 * from the handle's distance and its arc from the rotation range, then plays it. Stop lets
 * particles fade and deactivates the object 1.5 s later, unless Play cancels that first.
 */
using UnityEngine;

public class RotatorHoverGuide : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the last instance to wake wins.
    /// </summary>
    public static RotatorHoverGuide instance;

    ParticleSystem particleSystem;
    /// <summary>
    /// Writes through this module handle reach the particle system.
    /// </summary>
    ParticleSystem.ShapeModule shape;
    ParticleSystem.VelocityOverLifetimeModule velocity;

    void Awake()
    {
        instance = this;
        particleSystem = GetComponent<ParticleSystem>();
        shape = particleSystem.shape;
        // Starts hidden; Play reactivates it.
        DisableEmitter();
    }

    public void MatchRotatorBounds(PlayerRotator rotator)
    {
        Vector3 rotationAxis = rotator.transform.parent.TransformDirection(rotator.rotationParameters.GetRotationAxis());
        Vector3 currentRotation = rotator.transform.position;
        Vector3 edgePosition = rotator.GetClosestHandle().transform.localPosition;

        Vector3 conversion = rotator.transform.parent.InverseTransformPoint(rotator.GetClosestHandle().transform.position);

        Vector3 startRotation = rotator.GetStartRotation();

        Vector3 placementPosition = rotator.transform.localPosition;

        bool isInfinite = rotator.rotationParameters.maxRotationAmount == float.PositiveInfinity;

        float maxRotation = 360;
        if (!isInfinite)
        {
            maxRotation = rotator.rotationParameters.maxRotationAmount;
        }

        // The largest component of the handle's local offset sets the radius and the side the
        // handle is on; (0.2, -1.5, 0.4) gives radius 1.5 on the negative side.
        float centerDistance = Mathf.Abs(edgePosition.x);
        bool posSign = edgePosition.x > 0;

        if (centerDistance < Mathf.Abs(edgePosition.y))
        {
            centerDistance = Mathf.Abs(edgePosition.y);
            posSign = edgePosition.y > 0;
        }
        if (centerDistance < Mathf.Abs(edgePosition.z))
        {
            centerDistance = Mathf.Abs(edgePosition.z);
            posSign = edgePosition.z > 0;
        }

        switch (rotator.rotationParameters.rotationAxis)
        {
            case Axis.X:

                startRotation.x += maxRotation;

                if (posSign)
                {
                    startRotation.y += 90;
                }
                else
                {
                    startRotation.x += 180;
                    startRotation.y -= 90;
                }

                break;
            case Axis.Y:
                startRotation.x = 90;
                startRotation.y += maxRotation;

                if (!posSign)
                {
                    startRotation.y += 180;
                }

                break;
            case Axis.Z:

                startRotation.z += maxRotation;

                if (!posSign)
                {
                    startRotation.z += 180;
                }

                break;
        }

        if (!isInfinite)
        {
            shape.arc = rotator.rotationParameters.maxRotationAmount - rotator.rotationParameters.minRotationAmount;
        }
        else
        {
            // An infinite rotation range gives a full ring.
            shape.arc = 360;
        }

        if (shape.arc < 90)
        {
            // Arcs under 90 degrees are turned by the shortfall; an arc of 60 adds 30.
            startRotation.z += (90 - shape.arc);
        }

        transform.SetParent(rotator.transform.parent);

        transform.localPosition = placementPosition;
        transform.localEulerAngles = startRotation;

        shape.radius = centerDistance;

        Play();
    }

    public void Play()
    {
        // Cancelling a pending DisableEmitter keeps a recent Stop from hiding a replay.
        CancelInvoke("DisableEmitter");
        gameObject.SetActive(true);

        particleSystem.Play();
    }

    public void Stop()
    {
        Invoke("DisableEmitter", 1.5f);
        particleSystem.Stop();
    }

    void DisableEmitter()
    {
        gameObject.SetActive(false);
    }
}
