/// <summary>
/// Base class that lazily caches this object's Transform and hides the built-in transform property.
/// </summary>
public abstract class CacheTransform : UnityEngine.MonoBehaviour
{
    private UnityEngine.Transform _transform;
    /// <summary>
    /// caches a reference to transform that is a little faster than calling transform and doing a GetComponent every time.
    /// </summary>
    /// <value>The transform.</value>
    public UnityEngine.Transform transform {
        get
        {
            // The cache is filled on first access, so later calls skip the engine property lookup.
            if (!_transform)
            {
                _transform = gameObject.transform;
            }
            return _transform;
        }
    }

}
