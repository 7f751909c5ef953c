/*
 * Casts a ray or sphere from the player's pointer on every unpaused frame, tracks which objects
 * are hovered and selected, and places the reticle along the pointer's forward ray at a smoothed
 * distance. While an interactive object is selected, placement switches to its interaction plane,
 * clamped to a sphere around the midpoint between the player and the object's closest handle.
 * Hover changes fire static events and, by surface tag, drive leaf or water particles and looping
 * sounds. Click handlers and the pause and resume callbacks choose between the pointer, hand and
 * kid-arrow reticles through UpdateReticleType, which dispatches OnReticleChanged. Awake sets the
 * singleton before it spawns the reticles, because the pointer reticle's own Awake parents itself
 * under this transform.
 */
using UnityEngine;
using PrineVia;
using DarkTonic.MasterAudio;

//manages logic related to raycasting and positioning reticles
public class ReticleManager : MonoBehaviour
{
    #region Enums
    /// <summary>
    /// Presets for SetLayerMask; each one maps to a fixed mask or to a mask stored by this class.
    /// </summary>
    public enum LayerMaskTypes
    {
        Nothing,
        Everything,
        Default,
        Navigation
    }
    #endregion

    #region Vars
    #region Public

    //delegates for invited classes subscribed to these events
    public delegate void ObjectInteraction(GameObject obj);
    //dispatch events if the reticle's active type changes
    public delegate bool ActiveReticleChanged(Reticle.ReticleInteractionType type);
    /// <summary>
    /// Cached in Awake and moved by CalculateDistance each frame; the pointer reticle is a zeroed
    /// child of it, so it follows along.
    /// </summary>
    [HideInInspector]
    public Transform transform;
    /// <summary>
    /// Set at the start of Awake; the reticle instances read it from their own Awake during
    /// Instantiate.
    /// </summary>
    public static ReticleManager instance;
    [Header("Raycast Settings")]
    [Tooltip("If false, a Raycast will be used. Otherwise, a Sphere Cast will be used. Radius of sphere cast is set in protected variable.")]
    public bool useSphereCast;
    /// <summary>
    /// Maximum cast length; when nothing is hit within it, nothing is hovered and the reticle stays
    /// at _lastDistance.
    /// </summary>
    public float raycastDistance;
    public LayerMask layerMask;
    [Header("2D Reticle Prefabs")] //prefabs for interactive reticles in core mode - options should mirror reticle interaction types
    public ReticlePointer reticlePointer;
    public ReticleUIPointer reticleUIPointer;
    [Header("3D Reticle Prefabs")]
    public ReticleKidNavArrow reticleKidNavArrow;
    public ReticleHand reticleHand;
    public DaydreamUIController daydreamUIController;
    [Header("Reticle Particles")]
    public ParticleSystem leafParticles;
    public ParticleSystem waterParticles;
    #endregion

    #region Protected

    protected bool _canInteract = true;
    /// <summary>
    /// Radius used only when useSphereCast is set.
    /// </summary>
    protected float _spherecastRadius = 0.05f;
    protected float _maxScaleChangePerFrame = 0.05f;
    /// <summary>
    /// Cap on how far the reticle's distance may move in one non-instant CalculateDistance step.
    /// </summary>
    protected float _maxDistanceChangePerFrame = 100f;
    protected bool _canInteractWithHoveredObject = true;
    /// <summary>
    /// Compared with CompareTag on hovered colliders; the untagged value marks that no particle
    /// surface is active.
    /// </summary>
    protected string _surfaceUntagged = "Untagged";
    protected string _surfaceWaterTag = "SurfaceWater";
    protected string _surfaceLeavesTag = "SurfaceLeaves";
    /// <summary>
    /// Hover events come from SetHoveredObject, and select and deselect events from
    /// SetSelectedObject and DeselectObject, each with the GameObject concerned.
    /// </summary>
    public static ObjectInteraction OnObjectHoverEnter;
    public static ObjectInteraction OnObjectHoverExit;
    public static ObjectInteraction OnObjectSelected;
    public static ObjectInteraction OnObjectDeselected;
    /// <summary>
    /// Called with the new type when the active reticle changes, and with UI on pause.
    /// </summary>
    public static ActiveReticleChanged OnReticleChanged;

    protected Transform _TBCenter; //center of TB camera rig
    protected Transform _pointerSource; //transform which the pointer is being ray casted from
    protected Transform _pointerDirection; //transform which tells the pointer's direction - may be different from pointer source we kred around arm
    private Plane _p;
    protected bool _showProjectionLine = false;
    protected bool _forceReticleOn;
    protected Plane _reticleScalePlane;
    protected RaycastHit _hit;
    protected bool _raycastIsHittingObject;
    /// <summary>
    /// Start point of each smoothed step, and the distance kept while nothing is hovered.
    /// </summary>
    protected float _lastDistance; //distance of reticle, last frame
    protected GameObject _hoveredObject;
    protected GameObject _selectedObject;
    protected bool _hoveringOverUsableObject;
    protected Vector3 _hitNormal; //face on surface being hit
    /// <summary>
    /// Tag whose particles are currently playing; a match on the next frame only updates the rate,
    /// while a mismatch restarts the effects.
    /// </summary>
    protected string _currentObjectTag;
    protected ParticleSystem _activeTagParticles;
    protected UnityEngine.Vector3 _lastReticlePosition;
    protected float _particleEmissionRate;
    /// <summary>
    /// 1 for leaves and 2 for water; it caps emission at 20 times its value (20 or 40).
    /// </summary>
    protected float _particleEmissionScaleFactor;
    protected PlaySoundResult _hoverParticleSound;
    protected ParticleSystem _reticleVFXTrail;
    #endregion

    #region Private
    private Reticle _activeReticle;
    /// <summary>
    /// The kid's ground mask plus the kidInteraction layer, used by LayerMaskTypes.Navigation.
    /// </summary>
    private LayerMask _navigableLayers;
    /// <summary>
    /// Inspector mask copied in Awake, edited by AddLayerToDefaultMask and
    /// RemoveLayerFromDefaultMask, and restored on deselect and on click release.
    /// </summary>
    private LayerMask _defaultLayerMask;
    private bool _hoveringOverGround;
    private ObjectTypes _hoveredObjectType;
    /// <summary>
    /// How far past the handle the clamp sphere reaches; with the player d away from the midpoint,
    /// the sphere radius works out to d + 5.
    /// </summary>
    private const float _maxReticleDistFromHandle = 5f;
    private Vector3 _directionToHandle;
    private Vector3 _avgPointBtwnHandleAndPlayer;
    private float _distanceToPlaneEntry;
    private float _planeEntryDistToAvgPos;
    private Plane _interactionPlane;
    private Handle _handle;
    private bool _hitPlane;
    private Ray _playerInputRay;
    private Vector3 _planeEntryPoint;
    private Vector3 _maxVectorToReticle;
    private float _maxRadiusAroundAvg;
    private float _angleBetweenInputForwardAndCenter;
    private float _distanceToAvgPos;
    private float _oppositeAngle;
    private float _otherAngle;
    #endregion
    #endregion
    protected virtual void Awake()
    {
        // Must come before any Instantiate below, because the pointer's Awake reads
        // ReticleManager.instance.transform while it is being instantiated.
        instance = this;
        transform = GetComponent<Transform>();
        _TBCenter = PrineVia.TBCameraRig.instance.GetTBCenter();
        _pointerSource = PlayerInput.instance.transform;
        _pointerDirection = PrineVia.TBDaydreamArmModel.instance.GetPointerSourceTransform();
        // Keeps the Inspector mask as the default that SetLayerMask(Default) and deselection
        // return to.
        _defaultLayerMask = layerMask;
        // Each Instantiate replaces the prefab reference with the new scene instance; the pointer
        // is the first active reticle.
        reticlePointer = Instantiate(reticlePointer);
        reticleHand = Instantiate(reticleHand);
        reticleKidNavArrow = Instantiate(reticleKidNavArrow);
        reticleUIPointer = Instantiate(reticleUIPointer);
        _activeReticle = reticlePointer;
        _navigableLayers = Kid.instance.Controller.groundMask;
        Debug.Log("Items layer is " + LayerMask.LayerToName(Layers.kidInteraction));
        _navigableLayers = _navigableLayers.AddLayer(Layers.kidInteraction);
        // Leaf particles travel as a zeroed child of the manager, while water particles stay
        // unparented, are tilted -90 on X, and are moved each frame by EvalSurfaceForParticles.
        leafParticles = Instantiate(leafParticles.gameObject, transform.position, Quaternion.identity).GetComponent<ParticleSystem>();
        leafParticles.transform.MakeZeroedChildOf(transform);
        leafParticles.EnableEmission(false);
        waterParticles = Instantiate(waterParticles.gameObject, transform.position, Quaternion.identity).GetComponent<ParticleSystem>();
        waterParticles.transform.eulerAngles = new Vector3(-90f, 0f, 0f);
        waterParticles.EnableEmission(false);
        // Both systems start off; EvalSurfaceForParticles switches one on when a tagged surface is
        // hovered.
        waterParticles.gameObject.SetActive(false);
        leafParticles.gameObject.SetActive(false);
        GameObject uiControllerObject = Instantiate(daydreamUIController.gameObject);
        uiControllerObject.GetComponent<DaydreamUIController>().disableAtStart = true;
        // The trail attaches to ReticlePointer.instance, which exists only after the pointer
        // Instantiate above.
        _reticleVFXTrail = PoolBoss.SpawnInPool("VFX_Reticle_Kid_Nav_Loop", Vector3.zero, Quaternion.identity).GetComponent<ParticleSystem>();
        _reticleVFXTrail.transform.MakeZeroedChildOf(ReticlePointer.instance.transform);

    }

    private void OnEnable()
    {
        // Pause hooks follow enablement, so a disabled manager does not react to pause or resume.
        TBGameStateManager.OnResume += OnResume;
        TBGameStateManager.OnPause += OnPause;
    }
    private void OnDisable()
    {
        TBGameStateManager.OnResume -= OnResume;
        TBGameStateManager.OnPause -= OnPause;
    }
    //search objects or surfaces ahead of player, store relative data
    private void Update()
    {
        // While paused, the cast result, hover state and reticle position all freeze; OnPause
        // handles the switch to the UI pointer.
        if(TBGameStateManager.GetState() == PrineVia.TBGameState.Paused)
        {
            return;
        }
        if (useSphereCast)
        {
            // The hit is stored even while a selection overrides placement, so GetRaycastHit and
            // the pointer's orientation stay current.
            _raycastIsHittingObject = Physics.SphereCast(_pointerSource.position, _spherecastRadius, _pointerDirection.forward, out _hit, raycastDistance, layerMask);
        }
        else
        {
            _raycastIsHittingObject = Physics.Raycast(_pointerSource.position, _pointerDirection.forward, out _hit, raycastDistance, layerMask);
        }
        // A selected interactive object takes priority: no hover changes or surface particles are
        // evaluated, and the reticle is placed instantly from the geometry.
        if (HasSelectedInteractiveObject())
        {
            //handle object of interest if we have selected one
            _interactionPlane = _selectedInteractiveObject.GetInteractionPlane();
            _handle = _selectedInteractiveObject.GetClosestHandle();
            _playerInputRay.origin = _pointerSource.transform.position;
            _playerInputRay.direction = _pointerDirection.forward;
            _hitPlane = _interactionPlane.Raycast(_playerInputRay, out _distanceToPlaneEntry);
            _directionToHandle = _handle.transform.position - _pointerSource.transform.position;
            _directionToHandle = _directionToHandle.normalized;
            _avgPointBtwnHandleAndPlayer = (_handle.transform.position + PlayerInput.instance.transform.position) * 0.5f;
            // Example: with the handle 10 m from the player, the midpoint is 5 m away, and the
            // handle offset of 5 plus _maxReticleDistFromHandle of 5 gives a radius of 10.
            _maxVectorToReticle = _handle.transform.position - _avgPointBtwnHandleAndPlayer + _directionToHandle * _maxReticleDistFromHandle;
            _maxRadiusAroundAvg = _maxVectorToReticle.magnitude;
            if (_hitPlane)
            {
                _planeEntryPoint = _playerInputRay.GetPoint(_distanceToPlaneEntry);
                _planeEntryDistToAvgPos = (_planeEntryPoint - _avgPointBtwnHandleAndPlayer).magnitude;
                // An entry point inside the sphere puts the reticle on the plane; one outside it,
                // or a failed plane Raycast (parallel or behind), puts it at the sphere edge
                // instead.
                if (_planeEntryDistToAvgPos <= _maxRadiusAroundAvg)
                {
                    CalculateDistance(_distanceToPlaneEntry, true);
                }
                else
                {
                    CalculateDistance(CalculateDistanceToEdgeOfInteractionSphereFromPlayer(), true);
                }
            }
            else
            {
                CalculateDistance(CalculateDistanceToEdgeOfInteractionSphereFromPlayer(), true);
            }
        }
        else
        {
            //search for objects in way
            if (!_raycastIsHittingObject)
            {
                SetHoveredObject(null);
                EvalSurfaceForParticles(null);
            }
            else
            {
                //handle objects with rigidbodies just like with layermasks
                if (_hit.collider.attachedRigidbody != null)
                {
                    SetHoveredObject(_hit.collider.attachedRigidbody.gameObject);
                }
                else
                {
                    SetHoveredObject(_hit.collider.gameObject);
                }
                EvalSurfaceForParticles(_hit.collider.gameObject);
            }
            CalculateReticlePosition();
        }     
    }
    /// <summary>
    /// reflector of player ray cast intersection with interaction plane
    /// </summary>
    /// <returns></returns>
    public Vector3 GetInteractionPlaneEntryPoint()
    {
        return _planeEntryPoint;
    }
    /// <summary>
    /// Returns the distance along the pointer ray from the source to where the ray leaves the clamp
    /// sphere, using the law of sines in the triangle formed by source, centre and exit point;
    /// because the source is inside the sphere (d &lt; R), the asin argument stays below 1.
    /// </summary>
    private float CalculateDistanceToEdgeOfInteractionSphereFromPlayer()
    {
        // The angle is measured from the ray's own direction, _pointerDirection, which can differ
        // from the source's forward with the arm model.
        _angleBetweenInputForwardAndCenter = Vector3.Angle(_pointerDirection.forward, _avgPointBtwnHandleAndPlayer - _pointerSource.transform.position);
        _distanceToAvgPos = Vector3.Distance(_avgPointBtwnHandleAndPlayer, PlayerInput.instance.transform.position);
        // Angle at the exit point. Example: α = 30°, d = 5, R = 10 gives asin(0.5·5/10) = 14.48°.
        _oppositeAngle = Mathf.Asin(Mathf.Sin(_angleBetweenInputForwardAndCenter * Mathf.Deg2Rad) * _distanceToAvgPos / _maxRadiusAroundAvg) * Mathf.Rad2Deg;
        _otherAngle = 180.0f - (_angleBetweenInputForwardAndCenter + _oppositeAngle);
        // Continuing the example, the angle at the centre is 135.52°, so the result is 10·0.70/0.5
        // ≈ 14.0, which matches 4.33 + √93.75.
        return _maxRadiusAroundAvg * Mathf.Sin(_otherAngle * Mathf.Deg2Rad) / Mathf.Sin(_angleBetweenInputForwardAndCenter * Mathf.Deg2Rad);
    }
    private void CalculateReticlePosition()
    {
        if (HasHoveredObject())
        {
            //while hovering over an object, get distance information of current hovering object
            Debug.DrawLine(_hit.point, _pointerSource.position, Color.yellow);
            // While hovering, the target is the hit distance; whether it jumps there or eases in
            // depends on the active reticle's adjustDepthInstantly setting.
            CalculateDistance(Vector3.Distance(_hit.point, _pointerSource.position), _activeReticle.settings.adjustDepthInstantly);
        }
        else
        {
            //when not hovering over an object, keep them at the reticle's most recent distance
            CalculateDistance(_lastDistance, _activeReticle.settings.adjustDepthInstantly);
        }
    }
    /// <summary>
    /// position reticle along raycast from pointer source, which is most likely the player
    /// </summary>
    /// <param name="distance"></param>
    public void CalculateDistance(float distance, bool instantly = false)
    {
        if (instantly)
        {
            if (_activeReticle.settings.orientToSurface)
            {
                transform.position = _pointerSource.position + (_pointerDirection.forward * distance);
            }
            else
            {
                transform.position = _pointerSource.position + (_pointerDirection.forward * distance);
            }
            // Non-pointer reticles are separate objects and are moved to match; the pointer
            // already follows as a child.
            if (_activeReticle.type != Reticle.ReticleInteractionType.Pointer)
            {
                _activeReticle.transform.position = transform.position;
            }
            _lastDistance = distance;
        }
        else
        {
            // Example: last 2 and target 250 give diff 248 and change min(248, 100) = 100, so the
            // distance becomes 102, then 202 next frame, then 250.
            float diff = distance - _lastDistance;
            float change = Mathf.Min(Mathf.Abs(diff), _maxDistanceChangePerFrame);
            float newDistance = _lastDistance + change * Mathf.Sign(diff);
            
            transform.position = _pointerSource.position + (_pointerDirection.forward * newDistance);
            if (_activeReticle.type != Reticle.ReticleInteractionType.Pointer)
            {
                _activeReticle.transform.position = transform.position;
            }
            _lastDistance = newDistance;
        }      
    }
    /// <summary>
    /// Moves both transforms without updating _lastDistance, so the next smoothed step still starts
    /// from the old distance.
    /// </summary>
    private void SetReticlePosition(Vector3 position)
    {
        _activeReticle.transform.position = position;
        transform.position = position;
    }
    /// <summary>
    /// commit the object that the reticle is hovering to, if we are allowed to
    /// </summary>
    public void SelectHoveredObject()
    {
        // Ignored when interaction is off or nothing is hovered; SetSelectedObject deselects any
        // previous object first.
        if (!_canInteract || !HasHoveredObject())
        {
            return;
        }
        SetSelectedObject(_hoveredObject);
    }
    /// <summary>
    /// govern how the reticle should appear (toggled by external scripts)
    /// </summary>
    public void UpdateReticleType()
    {
        //just always be pointer when user input is being blocked
        if (!PlayerInput.instance.HasControl())
        {
            ChangeActiveReticleType(Reticle.ReticleInteractionType.Pointer);
            return;
        }
        if(reticleKidNavArrow.IsMovingKid())
        {
            ChangeActiveReticleType(Reticle.ReticleInteractionType.Kid);
            return;
        }
        if (HasSelectedInteractiveObject())
        {
            ChangeActiveReticleType(Reticle.ReticleInteractionType.Hand);
            return;
        }
        if (reticleKidNavArrow.IsWithinRange())
        {
            if (reticleHand.IsHoveringOverImportantHandObject())
            {
                ChangeActiveReticleType(Reticle.ReticleInteractionType.Hand);
            }
            else if(Kid.instance.Controller.CanControl())
            {
                ChangeActiveReticleType(Reticle.ReticleInteractionType.Kid);
            }
            else
            {
                ChangeActiveReticleType(Reticle.ReticleInteractionType.Pointer);
            }
        }
        else if(_hoveredInteractiveObject != null)
        {
            ChangeActiveReticleType(Reticle.ReticleInteractionType.Hand);
        }
        else
        {
            ChangeActiveReticleType(Reticle.ReticleInteractionType.Pointer);
        }


    }
    /// <summary>
    /// act on reticle type change and dispatch event
    /// </summary>
    /// <param name="type"></param>
    private void ChangeActiveReticleType(Reticle.ReticleInteractionType type)
    {
        // Returning early on the same type means listeners hear only about real changes.
        if (_activeReticle.type == type)
        {
            return;
        }
        switch (type)
        {
            case Reticle.ReticleInteractionType.Pointer:
                _activeReticle = reticlePointer;
                break;
            case Reticle.ReticleInteractionType.Hand:
                _activeReticle = reticleHand;
                break;
            case Reticle.ReticleInteractionType.Kid:
                _activeReticle = reticleKidNavArrow;
                break;
            // UI keeps the current reticle object, yet the event below still reports UI.
            case Reticle.ReticleInteractionType.UI:
                break;
            default:
                break;
        }
        // The bool returned by the delegate is ignored here.
        OnReticleChanged(type);
    }
    public Reticle.ReticleInteractionType GetActiveReticleType()
    {
        return _activeReticle.type;
    }
    //__________________________________________________________________________________________________
    //___________________________HOVER RELATED FUNCTIONS________________________________________________
    //__________________________________________________________________________________________________
    /// <summary>
    /// record which object, if any, is being hovered by the reticle
    /// </summary>
    /// <param name="go"></param>
    protected void SetHoveredObject(GameObject go, bool callHoverEvent = true)
    {
        // Nothing happens unless the object changes; a new target first stops surface particles,
        // so the EvalSurfaceForParticles call that follows in Update starts fresh on the new
        // surface.
        if (_hoveredObject != go)
        {
            EvalSurfaceForParticles(null);
            // With callHoverEvent false the change is silent, and neither the reticle nor any
            // listener hears exit or enter.
            if (_hoveredObject != null && callHoverEvent)
            {
                _activeReticle.EndHoverOnObject();
                if(OnObjectHoverExit != null)
                {
                    OnObjectHoverExit(_hoveredObject);
                }
            }
            _hoveredObject = go;
            // Enter is skipped while _canInteract is off, but the object is still recorded as
            // hovered.
            if (go != null && _canInteract && callHoverEvent)
            {
                _activeReticle.BeginHoverOnObject();
                if(OnObjectHoverEnter != null)
                {
                    OnObjectHoverEnter(_hoveredObject);
                }
            }
        }
    }

    public GameObject GetHoveredObject()
    {
        return _hoveredObject;
    }

    /// <summary>
    /// selecting is same as hovering, except it is locked to that object
    /// </summary>
    /// <param name="go"></param>
    public void SetSelectedObject(GameObject go)
    {
        // Any previous selection is deselected first, so SetSelectedObject(null) acts as a plain
        // deselect.
        DeselectObject();
        _selectedObject = go;
        if (go == null)
        {
            return;
        }
        // The reticle reacts before the listeners are notified.
        _activeReticle.SelectObject();
        if (OnObjectSelected != null)
        {
            OnObjectSelected(_selectedObject);
        }
    }
    public GameObject GetSelectedObject()
    {
        return _selectedObject;
    }
    private bool HasSelectedObject()
    {
        return _selectedObject != null;
    }
    /// <summary>
    /// set hoveredInteractiveObject (may not be the same as hoveredObject, as with pickups, esp.)
    /// </summary>
    private PlayerInteractiveObject _hoveredInteractiveObject;
    /// <summary>
    /// Set from outside; UpdateReticleType reads it to choose Hand, and DeselectObject reads it to
    /// re-hover with the nav arrow.
    /// </summary>
    public void SetHoveredInteractiveObject(PlayerInteractiveObject interactiveObject)
    {
        _hoveredInteractiveObject = interactiveObject;
    }
    public PlayerInteractiveObject GetHoveredInteractiveObject()
    {
        return _hoveredInteractiveObject;
    }
    public bool HasHoveredInteractiveObject()
    {
        return _hoveredInteractiveObject != null;
    }

    /// <summary>
    /// select an interactive object
    /// </summary>
    private PlayerInteractiveObject _selectedInteractiveObject;
    /// <summary>
    /// While this is non-null, Update uses interaction-plane placement and UpdateReticleType picks
    /// Hand.
    /// </summary>
    public void SetSelectedInteractiveObject(PlayerInteractiveObject interactiveObject)
    {
        _selectedInteractiveObject = interactiveObject;
    }
    public PlayerInteractiveObject GetSelectedInteractiveObject()
    {
        return _selectedInteractiveObject;
    }
    private bool HasSelectedInteractiveObject()
    {
        return _selectedInteractiveObject != null;
    }

    /// <summary>
    /// Set from outside; OnClickDown treats a hovered item as something to select.
    /// </summary>
    private Item _hoveredItem;
    private Item _selectedItem;
    /// <summary>
    /// grab the currently being held item, mostly used to determine if we need an indicator to bring this back into kid
    /// </summary>
    /// <returns></returns>
    public Item GetSelectedItem()
    {
        return _selectedItem;
    }
    public bool HasHoveredItem()
    {
        return _hoveredItem != null;
    }
    public bool HasSelectedItem()
    {
        return _selectedItem != null;
    }
    public void SetHoveredItem(Item item)
    {
        _hoveredItem = item;
    }
    public Item GetHoveredItem()
    {
        return _hoveredItem;
    }
    public void SetSelectedItem(Item item)
    {
        _selectedItem = item;
    }

    //__________________________GETTERS__________________________

   
    public RaycastHit GetRaycastHit()
    {
        return _hit;
    }

    //__________________________SETTERS__________________________

    /// <summary>
    /// add new object types to search for with raycast to the default mask
    /// </summary>
    /// <param name="layer"></param>
    public void AddLayerToDefaultMask(LayerMask layer)
    {
        // Changes only the stored default; the live mask picks it up the next time Default is
        // applied.
        _defaultLayerMask = _defaultLayerMask.AddLayer(layer);
    }
    /// <summary>
    /// remove object types from the default raycast mask
    /// </summary>
    /// <param name="layer"></param>
    public void RemoveLayerFromDefaultMask(LayerMask layer)
    {
        _defaultLayerMask = _defaultLayerMask.RemoveLayer(layer);
    }
    /// <summary>
    /// helper function for switching between different layer masks
    /// </summary>
    /// <param name="layerMaskType"></param>
    public void SetLayerMask(LayerMaskTypes layerMaskType)
    {
        switch (layerMaskType)
        {
            case LayerMaskTypes.Nothing:
                // 0 clears every bit, so casts hit nothing; -1 below sets every bit.
                layerMask = 0;
                break;
            case LayerMaskTypes.Everything: //open to all layers
                layerMask = -1;
                break;
            case LayerMaskTypes.Default: //open to default layers - usually just ground means pointer won't see small items or pickups
                layerMask = _defaultLayerMask;
                break;
            case LayerMaskTypes.Navigation: //open to navigable layers - ground plus kid interaction items
                layerMask = _navigableLayers;
                break;
        }
    }
    /// <summary>
    /// set the raycast mask directly
    /// </summary>
    public void SetLayerMask(LayerMask mask)
    {
        layerMask = mask;
    }
    /// <summary>
    /// deselect the currently selected object and do some logic to behave contextually, eg kid nav arrow
    /// </summary>
    public virtual void DeselectObject()
    {
        // With the kid arrow active, the arrow handles the deselect and the method returns early,
        // so no deselect event fires, the mask is left unchanged and _selectedObject is not
        // cleared here.
        if (_activeReticle == reticleKidNavArrow)
        {
            reticleKidNavArrow.DeselectObject(null);
            //we need to immediately hover over an item if necessary
            if (HasHoveredInteractiveObject())
            {
                reticleKidNavArrow.BeginHoverOnObject();
            }
            return;
        }
        if (_selectedObject == null)
        {
            return;
        }
        _activeReticle.DeselectObject(_selectedObject);
        if (OnObjectDeselected != null)
        {
            OnObjectDeselected(_selectedObject);
        }
        // Restores the stored default mask after a real deselect.
        SetLayerMask(_defaultLayerMask);
    }
    public bool HasHoveredObject()
    {
        return _hoveredObject != null;
    }
    public RaycastHit GetHitInfo()
    {
        return _hit;
    }
    public Plane GetScalePlane()
    {
        return _reticleScalePlane;
    }

    /// <summary>
    /// The first matching case wins: an important hand object is selected and the nav arrow locked
    /// until release; otherwise a hovered item or interaction icon is selected; otherwise the kid's
    /// walk starts if the arrow allows it. Nothing happens without control.
    /// </summary>
    public void OnClickDown()
    {
        if (!PlayerInput.instance.HasControl())
        {
            return;
        }
        if (reticleHand.IsHoveringOverImportantHandObject())
        {
            SelectHoveredObject();
            // Unlocked again by OnClickUp.
            reticleKidNavArrow.SetCanInteract(false);
        }
        else if (HasHoveredItem() || InteractionIcon.HasHoveredInstance())
        {
            SelectHoveredObject();
        }
        else if (reticleKidNavArrow.CanMove())
        {
            reticleKidNavArrow.StartMovement();
        }
    }
    /// <summary>
    /// issue new destination for nav mesh agent
    /// </summary>
    public void OnClickUp()
    {
        if (!PlayerInput.instance.HasControl())
        {
            // A release without control (as while paused) still ends a walk that the click began.
            Kid.instance.Controller.RemoveDestinationTransform(instance.transform);
            if (reticleKidNavArrow.IsMovingKid())
            {
                reticleKidNavArrow.DeactivateNavArrow();
            }
            reticleKidNavArrow.SetCanInteract(true);
            return;
        }
        // Every release with control drops the current selection.
        instance.SetSelectedObject(null);
        // The arrow may still be on after the kid's destination was taken (as by a back-away).
        if (Kid.instance.Controller.HasDestinationTransform() || reticleKidNavArrow.IsMovingKid())
        {
            Kid.instance.Controller.RemoveDestinationTransform(instance.transform);
            reticleKidNavArrow.DeactivateNavArrow();
            //check to see if we may need to change back to pointer
            if (!reticleKidNavArrow.IsWithinRange())
            {
                UpdateReticleType();
            }
        }
        else
        {
            // With no walk in progress, release just unlocks the arrow that OnClickDown may have
            // locked.
            reticleKidNavArrow.SetCanInteract(true);
        }
        // The mask goes back to the default on every release with control.
        instance.SetLayerMask(LayerMaskTypes.Default);
    }
    /// <summary>
    /// pretty self explanatory, allow particle trail from reticle
    /// </summary>
    /// <param name="on"></param>
    /// <param name="despawn"></param>
    public void ToggleParticleTrail(bool on, bool despawn = false)
    {
        // Despawn takes priority over on; turning the trail off only deactivates it and keeps the
        // pooled object for reuse.
        if (despawn)
        {
            if (_reticleVFXTrail != null)
            {
                // The pool owns the despawned object now, so a later "on" spawns a new trail.
                PoolBoss.Despawn(_reticleVFXTrail.transform);
                _reticleVFXTrail = null;
            }
        }
        else if (on)
        {
            if (_reticleVFXTrail == null)
            {
                // Spawned when there is no trail yet or it was despawned.
                _reticleVFXTrail = PoolBoss.SpawnInPool("VFX_Reticle_Kid_Nav_Loop", Vector3.zero, Quaternion.identity).GetComponent<ParticleSystem>();
                _reticleVFXTrail.transform.MakeZeroedChildOf(ReticlePointer.instance.transform);
            }
            else
            {
                _reticleVFXTrail.gameObject.SetActive(true);
            }
        }
        else
        {
            if (_reticleVFXTrail != null)
            {
                _reticleVFXTrail.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Only Leaves- or Water-tagged objects count, and anything else stops the effects. The same
    /// tag as last time moves the particles to the reticle and scales emission and volume with
    /// motion; a new tag switches particle systems and starts that surface's loop sound.
    /// </summary>
    private void EvalSurfaceForParticles(GameObject go)
    {
        bool validParticleSurface = false;
        if (go == null)
        {
            validParticleSurface = false;
        }
        else if (go.CompareTag(_surfaceLeavesTag))
        {
            validParticleSurface = true;
        }
        else if (go.CompareTag(_surfaceWaterTag))
        {
            validParticleSurface = true;
        }
        if (!validParticleSurface)
        {
            StopHoverParticles();
            return;
        }
        if (go.CompareTag(_currentObjectTag))
        {
            _activeTagParticles.transform.position = transform.position;
            // The rate follows how much the reticle's squared distance from the world origin
            // changed since the last call, times deltaTime·100, and is capped at 20 × the scale
            // factor.
            _particleEmissionRate = Mathf.Abs((transform.position.sqrMagnitude - _lastReticlePosition.sqrMagnitude) * Time.deltaTime * 100f);
            if (_particleEmissionRate > 20f * _particleEmissionScaleFactor)
            {
                _particleEmissionRate = 20f * _particleEmissionScaleFactor;
            }
            _activeTagParticles.SetEmissionRate(_particleEmissionRate);
            _lastReticlePosition = transform.position;
            // Maps the rate to a volume of 0.5 to 1; for example, leaves at rate 10 give 10/20·0.5
            // + 0.5 = 0.75.
            _hoverParticleSound.ActingVariation.AdjustVolume(_particleEmissionRate / (20f * _particleEmissionScaleFactor) * 0.5f + 0.5f);
        }
        else
        {
            _lastReticlePosition = transform.position;
            _particleEmissionRate = 0f;
            if (_activeTagParticles != null)
            {
                _activeTagParticles.SetEmissionRate(_particleEmissionRate);
            }
            if (_hoverParticleSound != null)
            {
                _hoverParticleSound.ActingVariation.Stop();
            }
            // Cancels a stop or disable queued by StopHoverParticles, so returning to a surface
            // within the delay keeps the new effect alive.
            CancelInvoke("StopHoverParticleSound");
            if (go.CompareTag(_surfaceLeavesTag))
            {
                CancelInvoke("DisableLeafParticles");
                _activeTagParticles = leafParticles;
                leafParticles.gameObject.SetActive(true);
                leafParticles.EnableEmission(true);
                _particleEmissionScaleFactor = 1f;
                _hoverParticleSound = MasterAudio.PlaySound3DFollowTransform("hover_leaves_loop", transform);
                _currentObjectTag = _surfaceLeavesTag;
            }
            else if (go.CompareTag(_surfaceWaterTag))
            {
                _activeTagParticles = waterParticles;
                CancelInvoke("DisableWaterParticles");
                waterParticles.gameObject.SetActive(true);
                waterParticles.EnableEmission(true);
                _particleEmissionScaleFactor = 2f;
                _hoverParticleSound = MasterAudio.PlaySound3DFollowTransform("hover_water_loop", transform);
                _currentObjectTag = _surfaceWaterTag;
            }
            else
            {
                _currentObjectTag = _surfaceUntagged;
            }
        }
    }
    /// <summary>
    /// Emission stops at once, but the object is disabled 2 s later so live particles can finish.
    /// The sound fades over 0.25 s and is then stopped, and the tag is reset so the next tagged
    /// surface restarts the effects.
    /// </summary>
    private void StopHoverParticles()
    {
        if (_activeTagParticles != null)
        {
            _activeTagParticles.SetEmissionRate(0f);
            //optimization improvement - turns off mesh collider particle sorting/gpu/gameobject full on
            if (_activeTagParticles == leafParticles)
            {
                Invoke("DisableLeafParticles", 2f);
            }
            else
            {
                Invoke("DisableWaterParticles", 2f);
            }
        }
        if (_hoverParticleSound != null)
        {
            _hoverParticleSound.ActingVariation.FadeToVolume(0f, 0.25f);
            Invoke("StopHoverParticleSound", 0.25f);
        }
        _currentObjectTag = _surfaceUntagged;
    }
    private void DisableLeafParticles()
    {
        leafParticles.gameObject.SetActive(false);
    }
    private void DisableWaterParticles()
    {
        waterParticles.gameObject.SetActive(false);
    }
    private void StopHoverParticleSound()
    {
        if (_hoverParticleSound != null)
        {
            _hoverParticleSound.ActingVariation.Stop();
        }
    }
    /// <summary>
    /// Hides the UI pointer, re-evaluates the reticle type, shows the pointer sprite and hand
    /// again, and hides the Daydream UI controller.
    /// </summary>
    private void OnResume()
    {
        if (reticleUIPointer.gameObject.activeSelf)
        {
            reticleUIPointer.gameObject.SetActive(false);
        }
        UpdateReticleType();
        ReticlePointer.instance.ToggleSpriteRenderer(true);
        DaydreamUIController.instance.gameObject.SetActive(false);
        PlayerHand.instance.ToggleRenderer(true);
    }
    /// <summary>
    /// Reports UI to listeners directly, without changing _activeReticle, then shows the UI pointer
    /// and controller and hides the pointer sprite and hand.
    /// </summary>
    private void OnPause()
    {
        OnReticleChanged(Reticle.ReticleInteractionType.UI);
        reticleUIPointer.gameObject.SetActive(true);
        ReticlePointer.instance.ToggleSpriteRenderer(false);
        DaydreamUIController.instance.gameObject.SetActive(true);
        PlayerHand.instance.ToggleRenderer(false);
    }
}
