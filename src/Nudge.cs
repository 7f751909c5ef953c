/*
 * Turns a player drag into a kid nudge. Starting the interaction builds a vertical plane through
 * the closest handle, facing the player. A coroutine then compares only the heights of the reticle
 * and this object each frame. Progress from that height gap goes to the kid's animator, and the
 * kid's Nudge animation fires once the gap reaches the maximum.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class Nudge : PlayerInteractiveObject
{
    private float _minReticleDist = 1.0f;
    private float _maxReticleDist = 3.0f;

    private float _sqrMinReticleDist;
    private float _sqrMaxReticleDist;
    private float _sqrReticleDist;
    private float _lerpVal;

    private Plane _interactionPlane;
    
    protected override void Awake()
    {
        base.Awake();
        // Set after base.Awake so that it overrides whatever the base assigns.
        _interactionType = Type.Kid;

        _sqrMinReticleDist = _minReticleDist * _minReticleDist;
        _sqrMaxReticleDist = _maxReticleDist * _maxReticleDist;
    }

    /// <summary>
    /// Reruns the whole Awake chain, including base.Awake.
    /// </summary>
    public void Init()
    {
        Awake();
    }

    protected override void InteractionStart()
    {
        base.InteractionStart();
        CalculateInteractionPlane();
    }

    protected override IEnumerator InteractionLoop()
    {
        // Projecting onto up keeps only the y component, so all distances here are vertical. The
        // first check measures against the handle; later ones measure against this transform.
        Vector3 projectedReticlePos = Vector3.Project(ReticleManager.instance.transform.position, Vector3.up);
        _sqrReticleDist = (projectedReticlePos - Vector3.Project(_closestHandle.transform.position, Vector3.up)).sqrMagnitude;
        _lerpVal = 0; 
        while (_sqrReticleDist < _sqrMaxReticleDist)
        { 
            yield return new WaitForEndOfFrame();
            _sqrReticleDist = (projectedReticlePos - Vector3.Project(transform.position, Vector3.up)).sqrMagnitude;
            // Squared gaps map from 1..9 to 0..1. A 2-unit height gap gives (4-1)/8 = 0.375.
            _lerpVal = Mathf.InverseLerp(_sqrMinReticleDist, _sqrMaxReticleDist, _sqrReticleDist);
            Kid.instance.Anim.SetNudgeProgress(_lerpVal);

            projectedReticlePos = Vector3.Project(ReticleManager.instance.transform.position, Vector3.up);
        }
        Kid.instance.Anim.Nudge();
    }

    public override Plane GetInteractionPlane()
    {
        return _interactionPlane;
    }

    void CalculateInteractionPlane()
    {
        // The normal is the horizontal direction from the handle toward the player, and the plane
        // passes through the handle.
        _interactionPlane = new Plane(Vector3.ProjectOnPlane(PlayerInput.instance.transform.position - _closestHandle.transform.position, Vector3.up), _closestHandle.transform.position);
    }
}
