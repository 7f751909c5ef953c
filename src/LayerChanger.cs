/*
 * Sets this object's layer to one entry of possibleLayers, picked by index.
 */
using UnityEngine;

public class LayerChanger : MonoBehaviour
{
    public SingleUnityLayer[] possibleLayers;

    public void ChangeLayerByIndex(int index)
    {
        gameObject.layer = possibleLayers[index].LayerIndex;
    }
}
