using UnityEngine;

/// <summary>
/// Keeps track of the 2D camera point the player stands at: selecting another point moves the
/// camera there, hides and disables that point, and shows the one left behind again.
/// </summary>
public static class CameraPoint2DManager
{
    private static CameraPoint2D _activeCameraPoint;

    public static void SetActiveCameraPoint(CameraPoint2D cameraPoint)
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
