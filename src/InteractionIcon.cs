using UnityEngine;

/// <summary>
/// The icon floating over a KidInteractiveObject (or an Item). Pointing at it and clicking sends the
/// kid to its object; a used icon is hidden (made inactive) until the object can be used again.
/// </summary>
public class InteractionIcon : MonoBehaviour
{
    private static InteractionIcon _hoveredInstance;

    public Renderer actionIconRenderer;
    public Renderer nodeRenderer;
    public bool shouldShowNode = true;
    [Tooltip("The kid must be this close to the icon for it to count as in range.")]
    public float kidRange = 5f;

    private KidInteractiveObject _interactiveObject;

    void Start()
    {
        if (nodeRenderer != null)
        {
            nodeRenderer.enabled = shouldShowNode;
        }
    }

    void OnEnable()
    {
        ReticleManager.OnObjectHoverEnter += OnHoverEnter;
        ReticleManager.OnObjectHoverExit += OnHoverExit;
        Reticle.OnObjectSelected += OnSelected;
    }

    void OnDisable()
    {
        ReticleManager.OnObjectHoverEnter -= OnHoverEnter;
        ReticleManager.OnObjectHoverExit -= OnHoverExit;
        Reticle.OnObjectSelected -= OnSelected;

        if (_hoveredInstance == this)
        {
            _hoveredInstance = null;
        }
    }

    public void SetInteractiveObject(KidInteractiveObject obj)
    {
        _interactiveObject = obj;
    }

    public static bool HasHoveredInstance()
    {
        return _hoveredInstance != null;
    }

    public bool IsInKidRange()
    {
        if (Kid.instance == null)
        {
            return false;
        }
        return (Kid.instance.transform.position - transform.position).sqrMagnitude <= kidRange * kidRange;
    }

    public void DisableInteractionIcon()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The reticle reports the rigidbody's object when the icon sits under one, so the owner's
    /// object counts as the icon too.
    /// </summary>
    bool IsThis(GameObject g)
    {
        return g != null && (g == gameObject || (_interactiveObject != null && g == _interactiveObject.gameObject));
    }

    void OnHoverEnter(GameObject g)
    {
        if (IsThis(g))
        {
            _hoveredInstance = this;
        }
    }

    void OnHoverExit(GameObject g)
    {
        if (IsThis(g) && _hoveredInstance == this)
        {
            _hoveredInstance = null;
        }
    }

    void OnSelected(GameObject g)
    {
        if (!IsThis(g) || _interactiveObject == null || !_interactiveObject.CanBeSelected())
        {
            return;
        }

        // The kid walks to the object and calls KidInteract on arrival; until he lets go of it the
        // object cannot be chosen again (Kid.CancelTargetInteractiveObject re-enables it).
        Kid.instance.SetTargetObject(_interactiveObject);
        _interactiveObject.SetCanBeSelected(false);
    }
}
