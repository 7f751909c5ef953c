/*
 * Switches three groups of objects (right, left, center) on or off, one method per group, so
 * events can drive them.
 */
using UnityEngine;

public class JunkyardCarCatcher : MonoBehaviour
{
    public GameObject[] rightLightObjects;
    public GameObject[] leftLightObjects;
    public GameObject[] centerLightObjects;

    public void ToggleRightLight(bool on)
    {
        // Calling .gameObject on a GameObject returns the object itself.
        for (int i = 0; i < rightLightObjects.Length; i++)
            rightLightObjects[i].gameObject.SetActive(on);
    }

    public void ToggleLeftLight(bool on)
    {
        for (int i = 0; i < leftLightObjects.Length; i++)
            leftLightObjects[i].gameObject.SetActive(on);
    }

    public void ToggleCenterLight(bool on)
    {
        for (int i = 0; i < centerLightObjects.Length; i++)
            centerLightObjects[i].gameObject.SetActive(on);
    }
}
