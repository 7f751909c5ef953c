/*
 * Drives every ParticleSystem under this object from a mover's calls: Initialize caches them and
 * stops emission, StartMovement plays them at rate zero, AssignNormalizedSpeed scales the rate,
 * and EndMovement stops them. Initialize must run first, since the other methods loop over the
 * cached array.
 */
using UnityEngine;

/// <summary>
/// Dust / splash particles under a moving object: they emit while it moves, at a rate scaled by its
/// normalized speed.
/// </summary>
public class MoverFX : MonoBehaviour
{
    public float maxEmissionRate = 20f;

    private ParticleSystem[] _particleSystems;
    private Vector3 _startLocalPosition;

    public void Initialize()
    {
        _particleSystems = GetComponentsInChildren<ParticleSystem>();
        _startLocalPosition = transform.localPosition;
        EndMovement();
    }

    public void ResetPosition()
    {
        transform.localPosition = _startLocalPosition;
    }

    public void StartMovement()
    {
        for (int i = 0; i < _particleSystems.Length; i++)
        {
            // Starting at rate zero means nothing emits until the first speed is assigned.
            _particleSystems[i].SetEmissionRate(0f);
            _particleSystems[i].EnableEmission(true);
            _particleSystems[i].Play();
        }
    }

    public void EndMovement()
    {
        for (int i = 0; i < _particleSystems.Length; i++)
        {
            _particleSystems[i].EnableEmission(false);
            _particleSystems[i].Stop();
        }
    }

    public void AssignNormalizedSpeed(float normalizedSpeed)
    {
        for (int i = 0; i < _particleSystems.Length; i++)
        {
            // The speed is clamped to 0–1. With the default 20, a speed of 0.5 gives a rate of 10,
            // and 1.5 gives 20.
            _particleSystems[i].SetEmissionRate(maxEmissionRate * Mathf.Clamp01(normalizedSpeed));
        }
    }
}
