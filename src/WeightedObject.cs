/*
 * Stores a weight on an object, which must have a Rigidbody and at most one of these components.
 */
using UnityEngine;

[RequireComponent (typeof(Rigidbody))]
[DisallowMultipleComponent]
public class WeightedObject : MonoBehaviour {

    public float weight = 1f;

}
