/*
 * Abstract component base whose subclasses answer, each time they are asked, whether their
 * condition holds.
 */
using UnityEngine;

public abstract class Condition : MonoBehaviour {

    public abstract bool IsMet();
}
