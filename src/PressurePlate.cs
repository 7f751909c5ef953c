/*
 * Tracks which bodies stand in the trigger and moves the plate between its rest height and
 * pressDepth lower. Entering and exiting both go through one occupant list keyed by GameObject.
 * The first arrival tweens the plate down, plays the down sound and raises OnPressed. The last
 * departure, by trigger exit or ForceTriggerExit, reverses all three.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DarkTonic.MasterAudio;

/// <summary>
/// A trigger-based floor plate: pressed while anything stands in its trigger, released when the last
/// one leaves. The kid forces his exit when he starts climbing (KidController).
/// </summary>
[RequireComponent(typeof(Collider))]
public class PressurePlate : MonoBehaviour
{
    public Transform plate;
    public float pressDepth = 0.1f;
    public ObjectEvent OnPressed;
    public ObjectEvent OnReleased;

    private List<GameObject> _occupants = new List<GameObject>();
    private Vector3 _plateStartPos;

    void Awake()
    {
        if (plate == null)
        {
            plate = transform;
        }
        // This is captured in world space, and both tweens aim at this absolute position.
        _plateStartPos = plate.position;
    }

    public bool IsPressed()
    {
        return _occupants.Count > 0;
    }

    void OnTriggerEnter(Collider other)
    {
        // All colliders of one rigidbody resolve to the same object, so a body with several
        // colliders counts once.
        GameObject go = other.attachedRigidbody != null ? other.attachedRigidbody.gameObject : other.gameObject;
        if (_occupants.Contains(go))
        {
            return;
        }

        _occupants.Add(go);
        if (_occupants.Count == 1)
        {
            plate.DOMove(_plateStartPos - Vector3.up * pressDepth, 0.25f).SetEase(Ease.OutQuad);
            MasterAudio.PlaySound3DAtTransform("floor_button_down", transform);
            if (OnPressed != null) OnPressed.Invoke();
        }
    }

    void OnTriggerExit(Collider other)
    {
        ForceTriggerExit(other.attachedRigidbody != null ? other.attachedRigidbody.gameObject : other.gameObject);
    }

    public void ForceTriggerExit(GameObject go)
    {
        // Remove fails for an object not in the list, so a forced exit followed by the real
        // trigger exit releases only once.
        if (!_occupants.Remove(go))
        {
            return;
        }

        if (_occupants.Count == 0)
        {
            plate.DOMove(_plateStartPos, 0.25f).SetEase(Ease.OutQuad);
            MasterAudio.PlaySound3DAtTransform("floor_button_up", transform);
            if (OnReleased != null) OnReleased.Invoke();
        }
    }
}
