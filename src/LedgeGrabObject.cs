/*
 * Editor button that places this object on top of the combined collider bounds of its parent's
 * hierarchy.
 */
using EasyEditor;
using UnityEngine;

public class LedgeGrabObject : MonoBehaviour {

    [Inspector]
    public void AutoConfigure()
    {       
        // Includes colliders on the parent, on this object and on its siblings.
        Collider[] colliders = transform.parent.GetComponentsInChildren<Collider>();
        Vector3 centerPoint = Vector3.zero;
        for(int i=0; i<colliders.Length; i++)
        {
            centerPoint += colliders[i].bounds.center;
        }
        // Averages the bounds centers as a seed. With no colliders this is zero divided by zero,
        // which gives NaN components.
        centerPoint /= colliders.Length;

        Bounds combinedBounds = new Bounds(centerPoint, Vector3.zero);
        for (int i=0; i<colliders.Length; i++)
        {
            combinedBounds.Encapsulate(colliders[i].bounds);
        }

        // Center plus half the height puts the object on the top face of the combined bounds.
        transform.position = combinedBounds.center + Vector3.up * combinedBounds.extents.y;
    }
}
