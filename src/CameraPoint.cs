using PrineVia;
using UnityEngine;

/// <summary>
/// Camerapoints are objects that represent a unique place in the world, from which you can toggle to
/// in a variety of ways.
/// </summary>
public class CameraPoint : MonoBehaviour
{
    // Collections to hold the renderers and colliders that are attached directly to this gameObject or any of
    // its children
    private MeshRenderer[] _renderers;     
    private Collider[] _colliders;

    /// <summary>
    /// Components are gathered once, so renderers or colliders added to children later are not
    /// toggled.
    /// </summary>
    private void Awake()
    {
        // Gather components
        _renderers = GetComponentsInChildren<MeshRenderer>();
        _colliders = GetComponentsInChildren<Collider>();
    }

    private void OnEnable()
    {
        TBReticle.OnObjectSelected += OnSelected;
    }

    private void OnDisable()
    {
        TBReticle.OnObjectSelected -= OnSelected;
    }

    public void ToggleRenderers(bool on)
    {
        for (int i = 0; i < _renderers.Length; i++)
            _renderers[i].enabled = on;
    }

    public void ToggleColliders(bool on)
    {
        for (int i = 0; i < _colliders.Length; i++)
            _colliders[i].enabled = on;
    }

    /// <summary>
    /// Run function when this camera point has been clicked on - tells the managers that the play
    /// wants to select this camera point.
    /// </summary>
    /// <param name="go"></param>
    private void OnSelected(GameObject go)
    {
        // Every camera point receives every selection event, so each filters out selections meant
        // for other objects.
        if (go != gameObject)
            return;

        CameraPointManager.instance.SetActiveCameraPoint(this);
    }
}
