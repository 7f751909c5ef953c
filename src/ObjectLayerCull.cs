using UnityEngine;

/// <summary>
/// ObjectLayerCull gets attached to objects that have a LitLayer and an UnlitLayer.
/// Because characters do not follow the camera at the expense of world objects,
/// we need to make sure that the lighting in the scene is not distracting to the player's
/// point of view in a scene.
/// </summary>
public class ObjectLayerCull : MonoBehaviour
{
    [HideInInspector]
    new public Transform transform;
	public SingleUnityLayer unlitLayer;
	public SingleUnityLayer litLayer;
    
    private Transform _Camera;
	private float _sqrCullingDist;
    private float _sqrDist;
    /// <summary>
    /// Distances are compared as squares, so with 40 the limit becomes 1600.
    /// </summary>
    private float _cullingDist = 40;
    private bool _withinRange = true;
	
	void Awake () 
	{
		transform = GetComponent<Transform>();
		_Camera = PrineVia.TBCameraRig.instance.GetTBCenter();
		_sqrCullingDist = _cullingDist * _cullingDist;
	}

    void OnEnable ()
    {
        // Start checking distance
        float repeatRate = UnityEngine.Random.Range(2f, 3f);
        // The random period of 2 to 3 seconds spreads the checks of many objects over time, so
        // they do not all run in the same frame.
        InvokeRepeating("CheckDistanceToCamera", 0, repeatRate);
    }

    void OnDisable ()
    {
        // The checks stop while disabled; OnEnable starts them again. The state is taken from the
        // layer the object is on, so the first check after re-enable sets the layer its range needs.
        CancelInvoke("CheckDistanceToCamera");
        _withinRange = gameObject.layer == litLayer.LayerIndex;
    }

    /// <summary>
    /// Checks the cached distance to the camera and determines
    /// if we need to toggle the layer. It uses square distances
    /// to avoid a sqrt call.
    /// </summary>
    void CheckDistanceToCamera ()
    {
        // Cache the calculated square distance
        _sqrDist = (transform.position - _Camera.position).sqrMagnitude;

        bool inRange = _sqrDist < _sqrCullingDist;

        if (inRange != _withinRange)
        {
            _withinRange = inRange;
            ToggleLayer(inRange);
        }
    }

    /// <summary>
    /// Switches the object to the lit layer when in range, and to the unlit layer otherwise.
    /// </summary>
    /// <param name="inRange"></param>
    void ToggleLayer (bool inRange)
    {
        if (inRange)
        {
            gameObject.layer = litLayer.LayerIndex;
        }
        else
        {
            gameObject.layer = unlitLayer.LayerIndex;
        }        
    }
}
