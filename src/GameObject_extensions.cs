/*
 * Sets the layer on this object and then, depth first through each child, on every descendant
 * below it.
 */
using UnityEngine;

/// <summary>
/// GameObject helpers.
/// </summary>
public static class GameObject_extensions
{
    public static void SetLayerRecursively(this GameObject go, int layer)
    {
        go.layer = layer;
        for (int i = 0; i < go.transform.childCount; i++)
        {
            SetLayerRecursively(go.transform.GetChild(i).gameObject, layer);
        }
    }
}
