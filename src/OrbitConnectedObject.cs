public class OrbitConnectedObject : ConnectedObject {

    public float rotationDegrees = 360;
    private float _lastProgress;
    
    protected override void OnProgressUpdated(Goal g, float progress)
    {
        base.OnProgressUpdated(g, progress);
        // Turns by the change in total progress since the last update, so orbiting is relative and
        // builds up.
        float delta = _totalProgress - _lastProgress;
        // A full 0..1 sweep turns rotationDegrees about g's position on world up.
        transform.RotateAround(g.transform.position, UnityEngine.Vector3.up,  rotationDegrees * delta);
        _lastProgress = _totalProgress;
    }
}
