/*
 * Caches the first LineRenderer on this object or its children when it wakes.
 */
using UnityEngine;

public class LightBeam : MonoBehaviour
{

    LineRenderer _LineRenderer;

    void Awake()
    {
        _LineRenderer = GetComponentInChildren<LineRenderer>();
    }
}
