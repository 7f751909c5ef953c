/*
 * Base for scene actions run as coroutines through PlayAction; StopAction halts coroutines started
 * on this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class ScriptedAction : MonoBehaviour
{
    public float delay;

    public abstract IEnumerator PlayAction();

    public virtual void StopAction()
    {
        StopAllCoroutines();
    }
}
