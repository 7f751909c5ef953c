/*
 * An empty MonoBehaviour that adds no behaviour; it only marks a GameObject.
 */
using UnityEngine;

public class CameraDestinationMarker : MonoBehaviour
{
}
