using UnityEngine;
using System.Collections;
using DG.Tweening;

/// <summary>
/// The PlayerGroundMover is a class for an object that can move inside a ground based plane with Rigidbody physics.
/// This module is like a move and drop module.
/// </summary>
public class PlayerGroundMover : PlayerInteractiveObject
{
    public enum Weight { Light, Medium, Heavy }
    public Weight objectWeight;

    // cached components
    private Rigidbody _Rigidbody;
    // the multiplier that alters the speed of the Rigidbody pushed
    // the rigidbody should be pushed faster than the player is moving.
    private float _weightModifier;

    // calculations and calling variables
    private Plane _interactionPlane;
    private Vector3 _closestHandleStartPos;
    private Vector3 _objectStartPos;
    // the maximum distance from the player that this Rigidbody can move.
    // keep this small-ish -- should be the same for all interactive objects.
    private float _maxLateralDistFromPlayer;
    private float _sqrMaxLateralDistFromPlayer;
    private float _maxShakeAmount = 0.1f;

    // parent overrides
    protected override void Awake()
    {
        base.Awake();
        _interactionType = Type.Mover;

        _Rigidbody = GetComponent<Rigidbody>();
        _Rigidbody.isKinematic = true;
        _Rigidbody.constraints = RigidbodyConstraints.FreezeRotation;

        CalcWeightModifier();
    }

    protected override void Start()
    {
        base.Start();

        // Uses the reticle ray length as the lateral limit.
        _maxLateralDistFromPlayer = ReticleManager.instance.raycastDistance;

        _sqrMaxLateralDistFromPlayer = _maxLateralDistFromPlayer * _maxLateralDistFromPlayer;
    }

    protected override void InteractionStart()
    {
        base.InteractionStart();

        _closestHandleStartPos = _closestHandle.transform.position;
        _objectStartPos = transform.position;

        CalculateInteractionPlane();
		// Physics only while dragged; Awake and cancellation keep it kinematic.
		_Rigidbody.isKinematic = false;
    }

    protected override IEnumerator InteractionLoop()
    {
        Vector3 newPos = _Rigidbody.position;
        Vector3 vectorToReticle;
        float distMoved;
        float sqrDistToReticle = 0;
        while (true)
        {
            // Waits until end of frame so the reticle and handle positions for this frame are
            // final.
            yield return new WaitForEndOfFrame();

            // check for null incase someone let go of the reticle (which makes the closest handle null)
            if (_closestHandle == null) break;

            // WARNING: since the Rigidbody is being moved we CANNOT use the cached parent transforms.
            vectorToReticle = Vector3.ProjectOnPlane(ReticleManager.instance.transform.position - _closestHandle.transform.position, Vector3.up);
            sqrDistToReticle = vectorToReticle.sqrMagnitude;

            // clamp distance to the max drag distance
            if (sqrDistToReticle > _sqrInteractionDragMaxDist)
            {
                vectorToReticle = vectorToReticle.normalized * _interactionDragMaxDist;
            }

            // Heavier objects have a smaller modifier and close less of the gap per frame; Light
            // at 60 fps covers about one sixtieth.
            newPos = Vector3.Lerp(_Rigidbody.position, _Rigidbody.position + vectorToReticle, _weightModifier * Time.deltaTime);

            distMoved = (newPos - transform.position).magnitude;
            SetCurrentSpeed(distMoved / Time.deltaTime);
            
            Vector3 rand = Random.insideUnitSphere;
            rand.y = 0;
            // Horizontal shake scaled by distance moved and inverse weight, so Heavy shakes ten
            // times as much as Light for the same movement.
            newPos += rand * _maxShakeAmount * (1/ _weightModifier) * distMoved;

            _Rigidbody.position = newPos;
        }
    }

    protected override IEnumerator InteractionCancelled()
    {
        _Rigidbody.isKinematic = true;
        // Drop time scales with weight: Light 0.5 s, Heavy 0.05 s.
        Tween dropTween = transform.DOMoveY(_objectStartPos.y, 0.5f * _weightModifier).SetEase(Ease.OutBounce);
        // wait until the tween has finished before the object can be selected again
        yield return dropTween.WaitForCompletion();

        // Only after landing, so the object cannot be grabbed mid-drop.
        SetCanBeSelected(true);
    }

    public override Plane GetInteractionPlane()
    {
        return _interactionPlane;
    }

    private void CalculateInteractionPlane()
    {
        // Plane raised above the handle by the weight modifier: 1 for Light, 0.1 for Heavy.
        _interactionPlane = new Plane(Vector3.up, _closestHandle.transform.position + Vector3.up * _weightModifier);
    }

    private void CalcWeightModifier()
    {
        // Without a matching case the modifier stays 0, which would stop motion and divide by zero
        // in the shake.
        switch (objectWeight)
        {
            case Weight.Light:
                _weightModifier = 1f;
                break;
            case Weight.Medium:
                _weightModifier = 0.5f;
                break;
            case Weight.Heavy:
                _weightModifier = 0.1f;
                break;
            default:
                break;
        }
    }
}
