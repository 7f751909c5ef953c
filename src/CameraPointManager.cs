using UnityEngine;

/// <summary>
/// Keeps track of the camera point the player stands at: selecting another point moves the
/// camera there, hides and disables that point, and shows the one left behind again.
/// </summary>
public class CameraPointManager : MonoBehaviour
{
    public static CameraPointManager instance;

    private CameraPoint _activeCameraPoint;

    void Awake()
    {
        instance = this;
    }

    public void SetActiveCameraPoint(CameraPoint cameraPoint)
    {
        if (_activeCameraPoint != null)
        {
            _activeCameraPoint.ToggleRenderers(true);
            _activeCameraPoint.ToggleColliders(true);
        }

        _activeCameraPoint = cameraPoint;
        cameraPoint.ToggleRenderers(false);
        cameraPoint.ToggleColliders(false);

        MoveToDestinationCamera.instance.MoveToDestination(cameraPoint.transform.position);
    }
}
