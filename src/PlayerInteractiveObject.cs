/*
 * Drives an object the player grabs with the reticle and moves, built on InteractiveObject. Awake
 * gathers MoverFX children and the Handles that are direct children, records the starting pose and
 * derives a top speed. Start copies the first handle's material so that one emissive value can
 * light every handle. Hover, select and deselect callbacks go through ReticleManager: hovering
 * tweens that glow, and selecting spends one imagination power and runs InteractionSequence, which
 * calls InteractionStart, runs InteractionLoop to its end and then handles completion. While the
 * object moves, a sound loop follows the speed given to SetCurrentSpeed, and nearby Rider bodies
 * are handed to Rider.Ride.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;
using DG.Tweening.Core;
using EasyEditor;

public class PlayerInteractiveObject : InteractiveObject 
{
    /// <summary>
    /// Signature of the parameterless callbacks OnObjectGrab, OnObjectRelease and OnObjectBounce;
    /// each is checked for null before it is invoked.
    /// </summary>
    public delegate void MovementEvent();
    
    /// <summary>
    /// CalcClosestHandle and OnSelected compare each handle's handleType against this value; as an
    /// enum field it defaults to Mover.
    /// </summary>
    protected Type _interactionType;
    /// <summary>
    /// Space in which GetInteractionPlane reads the object's X axis.
    /// </summary>
    protected Space _reticleAxisLockSpace;
    protected Axis _reticleAxisLock;
    /// <summary>
    /// Holds only the Handle components whose parent is this transform, as returned by FindHandles;
    /// Start logs an error when it is empty.
    /// </summary>
    protected Handle[] _Handles;
    /// <summary>
    /// Holds the world position and rotation captured in Awake, which ResetObject restores.
    /// </summary>
    protected ResetVars _ResetVars;
    /// <summary>
    /// Square of _interactionDragMaxDist, computed once in Awake.
    /// </summary>
    protected float _sqrInteractionDragMaxDist;
    protected float _interactionDragMaxDist = 5f;
    /// <summary>
    /// Derived in Awake from one frame's deltaTime; SetCurrentSpeed uses it as the top of the 0..1
    /// normalized range.
    /// </summary>
    protected float _maxSpeed;
    protected float _currentSpeed;
    /// <summary>
    /// Always lies between 0 and 1; MovementRoutine and UpdateMoverFX read it.
    /// </summary>
    protected float _normalizedSpeed;
    /// <summary>
    /// Read only in Awake, where it scales _maxSpeed.
    /// </summary>
    public float lerpSpeed = 1f;
    /// <summary>
    /// Handle most recently passed to SetClosestHandle; null means no handle is targeted.
    /// </summary>
    protected Handle _closestHandle;
    protected MeshRenderer[] _handleRenderers;
    /// <summary>
    /// One copy of the first handle's shared material that every handle receives as its highlight,
    /// so a single float drives the glow on all of them.
    /// </summary>
    private Material _hoverMaterial;
    /// <summary>
    /// Emissive strength that HighlightHandles tweens between 0 and 1.
    /// </summary>
    private float _handleEmissive;
    /// <summary>
    /// Tracks whether handles are currently shown, so SetCanBeSelected only toggles them when this
    /// changes.
    /// </summary>
    protected bool _showHandles = true;
    public bool useUnscaledTime = false;
    
    /// <summary>
    /// Coroutine running MovementRoutine; OnMovementStart starts it only when a sound loop actually
    /// played.
    /// </summary>
    protected Coroutine _movementRoutine;
    protected PlaySoundResult _movementSoundLoop;
    
    [Tooltip("Whether or not this mover is a minecart. Determines kid's animation while moving.")]
    public bool isMinecart = false;
    /// <summary>
    /// When true, InteractionSequence roots the follow camera before the interaction begins.
    /// </summary>
    public bool rootCameraWhileInMotion;
    
    [SerializeField]
    public InteractionEvent OnInteractionStart;

    [Header("Audio & VFX Settings")]
    public ObjectMovementFX.SubstanceType substanceType;
    /// <summary>
    /// Substance whose grab and release sounds play; None turns both off.
    /// </summary>
    public ObjectMovementFX.SubstanceType grabSounds;
    /// <summary>
    /// Substance for the movement loop and the bounce sound; None skips the loop.
    /// </summary>
    public ObjectMovementFX.SubstanceType movementSounds;
    public bool bounceOnEnter;
    protected float _bounceStartPosition;
    /// <summary>
    /// Starts as an empty sequence in Awake; BouncePlatformPosition replaces it, and
    /// BounceParticleFX polls it.
    /// </summary>
    protected Sequence _bounceSequence;
    /// <summary>
    /// BounceParticleFX routine; InteractionStart and a new bounce stop it so it cannot end mover
    /// FX that they have started.
    /// </summary>
    protected Coroutine _bounceParticleRoutine;
    protected MoverFX[] _moverFXObjects;
    /// <summary>
    /// Set in Awake when the MoverFX array is non-null; each MoverFX helper checks it before
    /// touching the array.
    /// </summary>
    protected bool _hasMoverFX = false;

    [Inspector(group="Rider Settings")]
    [BeginHorizontal]
    public bool acceptsRiders = false;
    [Visibility("acceptsRiders", true)]
    public bool overrideSearchCenter = false;
    [Visibility(method="OverrideSearchCenterAndAcceptsRiders")]
    public Transform riderSearchCenterTransform;
    [Visibility("acceptsRiders", true)]
    public Vector3 riderLocalSearchCenter = Vector3.zero;
    [Visibility("acceptsRiders", true)]
    public float riderSearchRadius = 1f;
    [Visibility("acceptsRiders", true)]
    [Tooltip("If true, we only search the area above the local search center for riders. This should generally stay true so you don't accidentally pick up any riders beneath the object. But hey, you do you.")]
    public bool riderOnlySearchTop = true;
    [Visibility("acceptsRiders", true)]
    [EndHorizontal]
    public bool drawRiderGizmo = true;
    [Visibility("acceptsRiders", true)]
    public bool autoGrabRiders = true;
    [Visibility("acceptsRiders", true)]
    public bool autoReleaseRiders = true;
    [Visibility("acceptsRiders", true)]
    public bool grabRidersEvenIfCantRide = false;
    protected Collider[] _nearbyColliders;
    /// <summary>
    /// Riders grabbed so far. GrabRiders appends without checking for duplicates, so a second call
    /// before ReleaseRiders, or a body with two colliders in range, puts the same rider in again
    /// and calls Ride again.
    /// </summary>
    protected System.Collections.Generic.List<Rider> _riders = new System.Collections.Generic.List<Rider>();

    /// <summary>
    /// KidInsideDangerZone and SetDangerZonesSelected read these zones and skip null entries.
    /// </summary>
    public List<DangerZone> dangerZones;
    [HideInInspector]
    public DangerZone dangerZone;
    protected bool _blocked;
    protected Transform _currentDoor;

    /// <summary>
    /// Invoked at the end of InteractionStart; OnObjectRelease is invoked from CancelInteraction.
    /// </summary>
    public MovementEvent OnObjectGrab;
    public MovementEvent OnObjectRelease;
    public MovementEvent OnObjectBounce;

    protected override void Awake()
    {
        base.Awake();
        // Each MoverFX is initialized here, before StartMoverFX or BouncePlatformPosition can use
        // it.
        _moverFXObjects = GetComponentsInChildren<MoverFX>();
        if (_moverFXObjects != null)
        {
            _hasMoverFX = true;
            for (int i = 0; i < _moverFXObjects.Length; i++)
            {
                _moverFXObjects[i].Initialize();
            }
        }
        
        // The pose is captured during Awake, so Reset returns the object to where it stood when it
        // loaded.
        _ResetVars = new ResetVars(transform);
        _interactor = Interactors.Player;
        
        _sqrInteractionDragMaxDist = _interactionDragMaxDist * _interactionDragMaxDist;
        
        // Lerp clamps its t value, so this equals lerpSpeed * 5 while lerpSpeed * deltaTime is at
        // most 1. With lerpSpeed 1 and deltaTime 0.02, Lerp(0, 5, 0.02) = 0.1 and 0.1 / 0.02 = 5.
        // With lerpSpeed 60, t = 1.2 is clamped to 1, giving 5 / 0.02 = 250.
        _maxSpeed = Mathf.Lerp(0f, _interactionDragMaxDist, lerpSpeed * Time.deltaTime) / Time.deltaTime;

        // A placeholder sequence, so BouncePlatformPosition and BounceParticleFX never see a null
        // reference.
        _bounceSequence = DOTween.Sequence();
        
        _Handles = FindHandles();
    }

    protected override void Start()
    {
        base.Start();
        // Returning here leaves _handleRenderers and _hoverMaterial null.
        if (_Handles.Length == 0)
        {
            Debug.LogError("Object " + gameObject.name + " needs at least one handle of type " + _interactionType +
                           " to work properly. Reticle interactions will break if you hover over this object until this is fixed!", gameObject);
            return;
        }
        
        _handleRenderers = new MeshRenderer[_Handles.Length];
        
        for (var i = 0; i < _handleRenderers.Length; i++)
        {
            _handleRenderers[i] = _Handles[i].GetComponent<MeshRenderer>();
        }
        // Only the first handle's renderer supplies the hover material; if it has no MeshRenderer,
        // _hoverMaterial stays null.
        if (_handleRenderers[0] != null)
        {
            _hoverMaterial = new Material(_handleRenderers[0].sharedMaterial);
        }
    }

    protected override void OnEnable()
    {
        // Only the end-of-movement event is bound for the whole enabled lifetime;
        // OnKidMovementStart is bound while hovered and OnDeselected while selected.
        ReticleKidNavArrow.OnKidMovementEnd += OnKidMovementEnd;
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // All three handlers are removed here because the hover and selection bindings may still
        // be live when the object is disabled; removing one that was never added does nothing.
        ReticleKidNavArrow.OnKidMovementStart -= OnKidMovementStart;
        Reticle.OnObjectDeselected -= OnDeselected;
        ReticleKidNavArrow.OnKidMovementEnd -= OnKidMovementEnd;
    }

    /// <summary>
    /// Called from InteractionSequence after selection is turned off. It grabs riders before the
    /// grab callbacks fire.
    /// </summary>
    protected override void InteractionStart()
    {
        base.InteractionStart();
        if (acceptsRiders && autoGrabRiders)
        {
            GrabRiders();
        }

        if (OnInteractionStart != null)
        {
            OnInteractionStart();
        }

        Kid.instance.Controller.ParentToGround();

        // Stopping the bounce routine first keeps its closing StopMoverFX from ending the FX that
        // start on the next line.
        if (_bounceParticleRoutine != null)
        {
            StopCoroutine(_bounceParticleRoutine);
        }
        
        StartMoverFX();

        // If the kid stands on this object, the controller is told it is carried by a platform;
        // otherwise the kid looks at the grabbed handle. OnSelected starts this sequence only when
        // _closestHandle is non-null.
        if (KidIsOnThis())
        {
            Kid.instance.Controller.OnMovedByPlatform(isMinecart);
        }
        else
        {
            Kid.instance.Controller.SetAttentionTarget(_closestHandle.transform, true);
        }

        if (OnObjectGrab != null)
        {
            OnObjectGrab();
        }
    }

    protected override IEnumerator InteractionSequence()
    {
        if (rootCameraWhileInMotion)
        {
            ThirdPersonFollowCamera.instance.SetRooted(true);
        }
        
        // Selection and the layer mask are changed one frame end later, after the rest of the
        // current frame has run.
        yield return new WaitForEndOfFrame();
        
        SetCanBeSelected(false);
        ReticleManager.instance.SetLayerMask(ReticleManager.LayerMaskTypes.Nothing);

        InteractionStart();

        _interactionLoop = InteractionLoop();
        yield return StartCoroutine(_interactionLoop);

        // Only a completable object marks itself complete, and the shared completion event fires
        // once every buddy is complete.
        if (completable)
        {
            SetComplete(true);
            if (AllBuddiesComplete())
            {
                CallCompletionEventForSelfAndBuddies();
            }
        }

        // The handle glow fades before the _interactionComplete routine runs to its end.
        HighlightHandles(false);
        yield return StartCoroutine(_interactionComplete);
    }

    public override void CancelInteraction()
    {
        Transform kidTarget = Kid.instance.Controller.GetAttentionTarget();
        for (int i = 0; i < _Handles.Length; i++)
        {
            if (kidTarget == _Handles[i].transform)
            {
                Kid.instance.Controller.SetAttentionTarget(null, true, true);
                break;    
            }   
        }
        
        if (OnObjectRelease != null)
        {
            OnObjectRelease();
        }
        base.CancelInteraction();
        StopMoverFX();
    }

    public override void SetCanBeSelected(bool val)
    {
        base.SetCanBeSelected(val);
        // In the first 2 seconds after a level loads, handle changes play no sound.
        bool playSounds = true;
        if (Time.timeSinceLevelLoad < 2)
        {
            playSounds = false;
        }

        //don't hide/show handles if we are grabbed
        if (ReticleManager.instance.GetSelectedInteractiveObject() == this)
        {
            return;
        }
        
        // Handles are toggled only when selectability differs from what is shown, so repeated
        // calls with the same value do nothing.
        if (_canBeSelected && !_showHandles)
        {
            ToggleHandles(true, playSounds);
        }
        else if (!_canBeSelected && _showHandles)
        {
            ToggleHandles(false, playSounds);
        }

        _showHandles = CanBeSelected();
    }

    /// <summary>
    /// IsChildOf is also true for this transform itself, so standing directly on the root counts.
    /// </summary>
    protected bool KidIsOnThis()
    {
        if (!Kid.instance.Controller.GetCurrentGroundObject())
        {
            return false;
        }
        return Kid.instance.Controller.GetCurrentGroundObject().transform.IsChildOf(transform);
    }

    public void GrabRiders()
    {
        if (overrideSearchCenter && riderSearchCenterTransform != null)
        {
            // The sphere center is the chosen transform's position plus the local offset rotated
            // into world space.
            _nearbyColliders = Physics.OverlapSphere(riderSearchCenterTransform.position + 
                                                     riderSearchCenterTransform.TransformDirection(riderLocalSearchCenter),
                riderSearchRadius);
        }
        else
        {
            _nearbyColliders = Physics.OverlapSphere(transform.position + 
                                                     transform.TransformDirection(riderLocalSearchCenter),
                riderSearchRadius);
        }

        if (_nearbyColliders == null) return;
        
        if (_nearbyColliders.Length > 0)
        {
            for (int i = 0; i < _nearbyColliders.Length; i++)
            {
                // Colliders without a Rigidbody and colliders of this object's own body are
                // ignored.
                if (_nearbyColliders[i].attachedRigidbody != null && _nearbyColliders[i].attachedRigidbody.gameObject != gameObject)
                {
                    if (!overrideSearchCenter || riderSearchCenterTransform == null)
                    {
                        // Example: this object at y = 2 with offset (0, 0.5, 0) and no rotation
                        // gives a threshold of 2.5, so a body at y = 2.4 is skipped while
                        // riderOnlySearchTop is true.
                        if (!riderOnlySearchTop || _nearbyColliders[i].attachedRigidbody.transform.position.y >= transform.position.y + transform.TransformDirection(riderLocalSearchCenter).y || !riderOnlySearchTop)
                        {
                            Rider potentialRider = _nearbyColliders[i].attachedRigidbody.GetComponent<Rider>();
                            if (potentialRider != null)
                            {
                                if (potentialRider.canRide || grabRidersEvenIfCantRide)
                                {
                                    _riders.Add(potentialRider);
                                    potentialRider.Ride(transform);
                                }
                            }
                        }

                    }
                    else
                    {
                        // && binds tighter than ||, so a body passes when it is above the override
                        // center's threshold or when the top-only test is off.
                        if (riderOnlySearchTop && _nearbyColliders[i].attachedRigidbody.transform.position.y >= riderSearchCenterTransform.position.y + riderSearchCenterTransform.TransformDirection(riderLocalSearchCenter).y || !riderOnlySearchTop)
                        {
                            Rider potentialRider = _nearbyColliders[i].attachedRigidbody.GetComponent<Rider>();
                            if (potentialRider != null)
                            {
                                if (potentialRider.canRide || grabRidersEvenIfCantRide)
                                {
                                    _riders.Add(potentialRider);
                                    potentialRider.Ride(riderSearchCenterTransform);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// GrabRidersConditionally and ReleaseRidersConditionally act only when the passed Condition is
    /// met.
    /// </summary>
    public void GrabRidersConditionally(Condition c)
    {
        if (c.IsMet())
        {
            GrabRiders();
        }
    }

    public void ReleaseRidersConditionally(Condition c)
    {
        if (c.IsMet())
        {
            ReleaseRiders();
        }
    }
    
    /// <summary>
    /// Releases every grabbed rider, then empties the list, which also clears it when nothing was
    /// grabbed.
    /// </summary>
    public void ReleaseRiders()
    {
        if (_riders.Count > 0)
        {
            for (int i = 0; i < _riders.Count; i++)
            {
                _riders[i].Release();
            }
        }
        _riders.Clear();
    }

    public virtual Plane GetInteractionPlane()
    {
        // The plane faces the negative local X axis in the lock space and passes through the
        // object's position.
        Vector3 normal = -transform.GetAxisDirection(Axis.X, _reticleAxisLockSpace);
        // Unity's Plane keeps the points p where Dot(normal, p) + d = 0, so this d places the
        // object's position on the plane. Example: normal (-1, 0, 0) at position (3, 1, 0) gives d
        // = 3, and any point with x = 3 satisfies -3 + 3 = 0.
        float d = -Vector3.Dot(normal, transform.position);
        return new Plane(normal, d);
    }

    private Handle[] FindHandles()
    {
        // Init runs on every Handle found, including nested ones, but only the direct children are
        // kept.
        Handle[] handles = GetComponentsInChildren<Handle>();
        List<Handle> curHandles = new List<Handle>();
        for (int i = 0; i < handles.Length; i++)
        {
            handles[i].Init();
            if (handles[i].transform.parent == transform)
            {
                curHandles.Add(handles[i]);
            }
        }
        return curHandles.ToArray();
    }

    public void SetClosestHandle(Handle h)
    {
        // While the nav arrow is moving the kid, the target handle is frozen.
        if (ReticleKidNavArrow.instance.IsMovingKid())
        {
            return;
        }
        if (_closestHandle != null)
        {
            // Passing the current handle again returns early, so sprites and reticle state are not
            // set twice.
            if (_closestHandle == h)
            {
                return;
            }
            _closestHandle.HideSprite();
        }
        if (h != null)
        {
            h.ShowSprite();
        }
        _closestHandle = h;
        // A null handle clears the reticle hand's hover flag; the reticle type is refreshed after
        // every change.
        ReticleHand.instance.SetHoveringOverImportantHandObject(h != null);
        if (h != null)
        {
            ReticleHand.instance.SetTargetHandle(h);
        }
        ReticleManager.instance.UpdateReticleType();
    }

    public Handle GetClosestHandle()
    {
        return _closestHandle;
    }
    
    public Type GetInteractionType()
    {
        return _interactionType;
    }

    protected Handle CalcClosestHandle()
    {
        float sqrDist;
        float closestSqrDist = float.PositiveInfinity;
        Handle closestHandle = null;

        for (int i = 0; i < _Handles.Length; i++)
        {
            // Squared distances to the reticle give the same order as true distances. A strict <
            // keeps the earlier handle on a tie, and an empty array returns null.
            sqrDist = (ReticleManager.instance.transform.position - _Handles[i].transform.position).sqrMagnitude;
            if (sqrDist < closestSqrDist)
            {
                closestSqrDist = sqrDist;
                closestHandle = _Handles[i];
            }
        }

        if (closestHandle != null)
        {
            // If the nearest handle is of the wrong type, the result is null rather than the
            // nearest handle of the right type.
            if (closestHandle.handleType != _interactionType)
            {
                return null;
            }
        }
        return closestHandle;
    }

    protected void HighlightHandles(bool on)
    {
        if (_Handles == null) return;
        if (on)
        {
            // Turning the glow on is refused while the object cannot be selected; turning it off
            // is always allowed.
            if (!CanBeSelected())
            {
                return;
            }
            
            for (int i = 0; i < _Handles.Length; i++)
            {
                _Handles[i].AddHighlight(_hoverMaterial);
            }
            // Killing by this object's id stops a tween still running from the opposite call. The
            // new tween starts from the current _handleEmissive, so turning off at 0.6 fades from
            // 0.6 to 0 over 0.3 seconds.
            DOTween.Kill(gameObject.GetInstanceID());
            DOTween.To(() => _handleEmissive, (x) => _handleEmissive = x, 1f, 0.3f)
                .OnUpdate(() =>
                {
                    UpdateHoverMaterials();
                })            
                .SetId(gameObject.GetInstanceID());
        }
        else
        {
            DOTween.Kill(gameObject.GetInstanceID());
            DOTween.To(() => _handleEmissive, (x) => _handleEmissive = x, 0f, 0.3f)
                .OnComplete(() =>
                {
                    // Highlights are removed only after the fade reaches 0; an 'on' call in the
                    // meantime kills this tween before it completes.
                    TurnOffHoverMaterials();
                })
                .OnUpdate(() =>
                {
                    UpdateHoverMaterials();
                })
                .SetId(gameObject.GetInstanceID());
        }
    }

    protected void UpdateHoverMaterials()
    {
        // Since every handle shares _hoverMaterial, this one call updates the glow on all of them.
        _hoverMaterial.SetFloat(HandAnimHashIDs.shaderEmissiveProperty, _handleEmissive);
    }

    protected void TurnOffHoverMaterials()
    {
        for (int i = 0; i < _Handles.Length; i++)
        {
            _Handles[i].RemoveHighlight();
        }        
    }

    protected void ToggleHandles(bool show, bool playSounds = true)
    {
        if (_Handles == null) return;
        if (show)
        {
            if (playSounds)
            {
                // The sound is chosen from the first handle's skin only; a skin not listed here
                // plays nothing.
                switch (_Handles[0].handleSkin)
                {
                    case HandleSkin.Metal:
                    case HandleSkin.Minecart:
                    case HandleSkin.Crane:
                    case HandleSkin.Dark:
                    case HandleSkin.Brown:
                    case HandleSkin.Purple:
                        MasterAudio.PlaySound3DAtTransform("handle_metal_unlocking", transform);
                        break;
                    case HandleSkin.Wood:
                    case HandleSkin.Stone:
                        MasterAudio.PlaySound3DAtTransform("handle_wood_unlocking", transform);
                        break;
                }
            }
            for (int i = 0; i < _Handles.Length; i++)
            {  
                _Handles[i].Show(0.5f);
            }
        }
        else if(Time.timeSinceLevelLoad > 2f)
        {
            if (playSounds)
            {
                switch (_Handles[0].handleSkin)
                {
                    case HandleSkin.Metal:
                    case HandleSkin.Minecart:
                    case HandleSkin.Crane:
                    case HandleSkin.Dark:
                    case HandleSkin.Brown:
                    case HandleSkin.Purple:
                        MasterAudio.PlaySound3DAtTransform("handle_metal_locking", transform);
                        break;
                    case HandleSkin.Wood:
                    case HandleSkin.Stone:
                        MasterAudio.PlaySound3DAtTransform("handle_wood_locking", transform);
                        break;
                }
            }
            for (int i = 0; i < _Handles.Length; i++)
            {  
                _Handles[i].Hide(0.5f, true);
            }
        }
        else
        {
            for (int i = 0; i < _Handles.Length; i++)
            {
                _Handles[i].Hide(0f, false);
            }
        }
    }

    public void RestoreHandleMaterials()
    {
        for (int i = 0; i < _Handles.Length; i++)
        {
            _Handles[i].RestoreMaterial();
        }
    }

    /// <summary>
    /// Restores the pose captured in Awake and sets any goal progress back to 0.
    /// </summary>
    public override void ResetObject()
    {
        base.ResetObject();
        _ResetVars.Reset();
        if (HasGoal())
        {
            _Goal.OverrideProgress(0f);
        }
    }

    protected void SetCurrentSpeed(float speed)
    {
        _currentSpeed = speed;
        // InverseLerp maps speed to 0..1 against _maxSpeed. With _maxSpeed 5, a speed of 2.5 gives
        // 0.5, a speed of 7 gives 1 and a negative speed gives 0. If _maxSpeed is 0, InverseLerp
        // returns 0.
        _normalizedSpeed = Mathf.Clamp01(Mathf.InverseLerp(0f, _maxSpeed, speed));
    }
    public float GetNormalizedSpeed()
    {
        return _normalizedSpeed;
    }

    protected void SetDangerZonesSelected(bool selected)
    {
        // Calling OnValidate first merges a legacy dangerZone into the list at runtime as well as
        // in the editor.
        OnValidate();
        for (int i = 0; i < dangerZones.Count; i++)
        {
            if(dangerZones[i])
                dangerZones[i].SetSelected(selected);
        }
    }
    protected bool KidInsideDangerZone()
    {
        OnValidate();
        for (int i = 0; i < dangerZones.Count; i++)
        {
            // True as soon as any listed zone reports the kid inside.
            if (dangerZones[i] && dangerZones[i].kidInside)
            {
                return true;    
            }
        }
        return false;
    }

    protected void ClearKidParent()
    {
        Kid.instance.Controller.ClearParentCheck();
    }

    protected void SetBlocked(bool val)
    {
        _blocked = val;
    }
    
    protected bool IsBlocked()
    {
        return _blocked;
    }

    public void BouncePlatformPosition(BaseCharacterController controller)
    {
        // A new bounce starts only when none is set up or the previous one has finished, so calls
        // made during a bounce are ignored.
        if (!_bounceSequence.IsInitialized() || _bounceSequence.IsComplete())
        {
            // The controller's weight is passed to the sequence builder.
            _bounceSequence = ObjectMovementFX.GetBounceSequence(transform, controller.weight);

            if (_bounceParticleRoutine != null)
            {
                StopCoroutine(_bounceParticleRoutine);
            }

            // Grab FX are stopped and replaced by the particle burst that follows the bounce.
            if (_hasMoverFX)
            {
                StopMoverFX();
                _bounceParticleRoutine = StartCoroutine(BounceParticleFX());
            }
                 
            ObjectMovementFX.PlayBounceSound(transform, movementSounds);
        }
    }

    private IEnumerator BounceParticleFX()
    {
        float particleSpewAmount = 1f;
        // Particle output falls from 1 to 0 over the bounce's full duration, loops included.
        DOTween.To(() => particleSpewAmount, x => particleSpewAmount = x, 0f, _bounceSequence.Duration(true));
        
        StartMoverFX();
        // Each frame of the bounce feeds the falling amount to the MoverFX; the FX stop when the
        // sequence stops playing.
        while (_bounceSequence.IsPlaying())
        {
            UpdateMoverFX(particleSpewAmount);
            yield return null;
        }
        StopMoverFX();
    }

    protected void StartMoverFX()
    {
        if (_hasMoverFX)
        {
            for (int i = 0; i < _moverFXObjects.Length; i++)
            {
                // Each FX is moved back to its start position before it begins emitting.
                _moverFXObjects[i].ResetPosition();
                _moverFXObjects[i].StartMovement();                
            }
        }
    }
    
    protected void StopMoverFX()
    {
        if (_hasMoverFX)
        {
            for (int i = 0; i < _moverFXObjects.Length; i++)
            {
                _moverFXObjects[i].EndMovement();
                
            }
        }
    }
    
    protected void UpdateMoverFX(float speed = -1f)
    {
        // A negative argument, the default, means the current _normalizedSpeed is used; an
        // explicit 0 is passed through as 0.
        if (speed < 0f)
        {
            speed = _normalizedSpeed;
        }
        
        if (_hasMoverFX)
        {
            for (int i = 0; i < _moverFXObjects.Length; i++)
            {
                _moverFXObjects[i].AssignNormalizedSpeed(speed);         
            }
        }    
    }

    protected override void OnHoverEnter(GameObject g)
    {
        // Hover events arrive for any object, so events for other objects are ignored.
        if (g != gameObject)
        {
            return;
        }
        
        ReticleManager.instance.SetHoveredInteractiveObject(this);
        ReticleManager.instance.UpdateReticleType();
        
        // Kid-movement notices are needed only while hovered, and OnHoverExit removes this
        // handler.
        ReticleKidNavArrow.OnKidMovementStart += OnKidMovementStart;
        if (!ReticleKidNavArrow.instance.IsMovingKid())
        {
            HighlightHandles(true);
        }
    }

    protected override void OnHoverExit(GameObject g)
    {
        // The base handler runs for every object, before the identity check.
        base.OnHoverExit(g);
        if (g != gameObject)
        {
            return;
        }
        
        ReticleManager.instance.SetHoveredInteractiveObject(null);
        ReticleHand.instance.SetHoveringOverImportantHandObject(false);
        ReticleManager.instance.UpdateReticleType();
        ReticleKidNavArrow.OnKidMovementStart -= OnKidMovementStart;
        HighlightHandles(false);
    }

    protected override void OnSelected(GameObject g)
    {
        if (g != gameObject)
            return;
        
        // Danger zones are marked selected before the selectability check, so they react even when
        // the grab is then refused.
        SetDangerZonesSelected(true);
        
        if (!CanBeSelected())
        {
            return;
        }
        
        if (ReticleKidNavArrow.instance.IsMovingKid())
        {
            HighlightHandles(false);
        }

        if (_closestHandle == null) return;
        if (_closestHandle.handleType != _interactionType) return;
       
        // The grab goes ahead only if one unit of imagination power can be spent; otherwise
        // nothing further happens.
        if (ImaginationPower.instance.SubtractPower(1))
        {
            Highlight(true);
            
            ReticleManager.instance.SetSelectedInteractiveObject(this);
            ReticleManager.instance.SetLayerMask(ReticleManager.LayerMaskTypes.Nothing);

            _interactionSequence = InteractionSequence();
            StartCoroutine(_interactionSequence);

            OnMovementStart(true);
            // The deselect handler is bound only for an accepted grab and removes itself in
            // OnDeselected.
            Reticle.OnObjectDeselected += OnDeselected;
        }
    }

    protected override void OnDeselected(GameObject g)
    {
        base.OnDeselected(g);
        if (g != gameObject)
        {
            return;
        }
        
        // Undoes the grab state: zones unselected, release sound played, reticle selection
        // cleared.
        SetDangerZonesSelected(false);
        OnMovementEnd(true);
        Reticle.OnObjectDeselected -= OnDeselected;
        ReticleManager.instance.SetSelectedInteractiveObject(null);
    }

    protected void OnKidMovementStart()
    {
        // Only the object the reticle currently hovers changes its handle glow when the kid starts
        // or stops moving.
        if (ReticleManager.instance.HasHoveredObject() && ReticleManager.instance.GetHoveredObject() == gameObject)
        {
            HighlightHandles(false);
        }
    }
    protected void OnKidMovementEnd()
    {
        if (ReticleManager.instance.HasHoveredObject() && ReticleManager.instance.GetHoveredObject() == gameObject)
        {
            HighlightHandles(true);
        }
    }

    protected bool KidBlockingMovement()
    {
        if (KidInsideDangerZone())
        {
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Grab sounds play only when grabbed is true; the movement loop plays whenever movementSounds
    /// is not None.
    /// </summary>
    public virtual void OnMovementStart(bool grabbed)
    {
        if (grabbed)
        {
            if (grabSounds != ObjectMovementFX.SubstanceType.None)
            {
                ObjectMovementFX.PlayGrabSound(transform, grabSounds);
            }
        }
        if (movementSounds != ObjectMovementFX.SubstanceType.None)
        {
            ObjectMovementFX.SubstanceFXGroup soundGroup = ObjectMovementFX.GetSoundGroup(movementSounds);
            _movementSoundLoop = ObjectMovementFX.PlayMovementLoop(transform, movementSounds);

            if (_movementSoundLoop != null)
            {
                _movementRoutine = StartCoroutine(MovementRoutine(soundGroup));
            }
        }
    }

    public virtual void OnMovementEnd(bool grabbed)
    {
        if (grabbed)
        {
            if (grabSounds != ObjectMovementFX.SubstanceType.None)
            {
                ObjectMovementFX.PlayReleaseSound(transform, grabSounds);
            }
        }
    }
    
    protected IEnumerator MovementRoutine( ObjectMovementFX.SubstanceFXGroup substanceGroup)
    {
        // The volume follows a smoothed speed that closes about deltaTime * 10 of the gap each
        // frame, for example 0.16 at 60 frames per second. The filter cutoff follows the raw
        // speed.
        float normalizedSpeed = GetNormalizedSpeed();
        while (true)
        {
            normalizedSpeed =
                Mathf.Lerp(normalizedSpeed, GetNormalizedSpeed(), Time.deltaTime * 10f);
            // Cutoff runs linearly from minMovementHertz to maxMovementHertz. With 500 and 5000 Hz
            // and a speed of 0.5, it is 500 + 0.5 * 4500 = 2750.
            _movementSoundLoop.ActingVariation.LowPassFilter.cutoffFrequency =
                (int) (GetNormalizedSpeed() * (substanceGroup.maxMovementHertz - substanceGroup.minMovementHertz) +
                       substanceGroup.minMovementHertz);
            _movementSoundLoop.ActingVariation.AdjustVolume(normalizedSpeed *
                                                            (substanceGroup.maxMovementVolume -
                                                             substanceGroup.minMovementVolume) +
                                                            substanceGroup.minMovementVolume);
            // The loop never exits on its own; it ends only when the coroutine is stopped, or its
            // GameObject is deactivated or destroyed.
            yield return null;
        }
    }

    /// <summary>
    /// Named by the Visibility attribute on riderSearchCenterTransform, so the inspector shows that
    /// field only when both flags are on.
    /// </summary>
    protected bool OverrideSearchCenterAndAcceptsRiders()
    {
        return acceptsRiders && overrideSearchCenter;
    }

    void OnValidate()
    {
        // The Unity object check treats a destroyed zone as absent.
        if (dangerZone)
        {
            if (!dangerZones.Contains(dangerZone))
            {
                dangerZones.Add(dangerZone);
                Debug.LogWarning("moved deprecated dangerZone to dangerZones list on " + name + ". Be sure to save this scene.");
            }
            dangerZone = null;
        }
        
    }

    /// <summary>
    /// Snapshot of a transform's world position and rotation taken at construction; Reset writes
    /// both back and leaves scale alone.
    /// </summary>
    public class ResetVars
    {
        private Transform _transformRef;
        private Vector3 _startPos;
        private Quaternion _startRot;
        
            
        public ResetVars(Transform transform)
        {
            _transformRef = transform;
            _startPos = _transformRef.position;
            _startRot = _transformRef.rotation;
        }

        public void Reset()
        {
            _transformRef.position = _startPos;
            _transformRef.rotation = _startRot;
        }     
    }
    
    /// <summary>
    /// Kind of interaction of an object, and of the handles (Handle.handleType) it answers to.
    /// </summary>
    public enum Type
    {
        Mover,
        Rotator,
        Kid,
    }
}
