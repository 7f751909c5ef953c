/*
 * Gives an interactive object a visible, grabbable handle and decides which handle of that object
 * the reticle is nearest to. Init must run first: it caches the transform, finds the owning
 * PlayerInteractiveObject, builds the mesh, the hidden lock child and the optional arrow art.
 * Hover and select events from ReticleManager and Reticle arrive for every object, so each
 * callback first checks that the event is about its own object. While the object is hovered, the
 * handle runs OnLateUpdate each frame and claims or clears itself as the object's closest handle
 * based on its distance to the reticle.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Show and Hide tween this handle and its lock child, and other components call them to reflect
/// whether the object can be used.
/// </summary>
public class Handle : MonoBehaviour
{
    [TooltipAttribute("The handle type should match whatever type of interaction with which you want it to be associated.")]
    public PlayerInteractiveObject.Type handleType;
    public HandleSkin handleSkin;

    // cached components
    [HideInInspector] public Transform transform;
    private PlayerInteractiveObject _InteractiveObject;
    private MeshFilter _handleFilter;
    private MeshRenderer _handleRenderer;
    private HandleArt _handleArt;
    private Material _normalMaterial;
    private Transform _handleLock;

    // used to see if the handle is close enough to the reticle.
    private float _maxReticleDist = 0.75f;
    /// <summary>
    /// Squared forms let the per-frame check use sqrMagnitude; with 0.75 the threshold is 0.5625.
    /// </summary>
    private float _sqrMaxReticleDist;
    private float _sqrDistanceToReticle;
    private bool _hovered;
    private Vector3 _lockedScale = new Vector3(0.5f, 1f, 0.5f);

    private Vector3 _handleLockFXOrientation = new Vector3(90, 0, 0);
    
    private Vector3 _defaultRotation;
    private Vector3 _hiddenRotation;

    private int _lateUpdateSubscribe;
    private int _lateUpdateUnsubscribe;

    /// <summary>
    /// Records the local euler angles produced by a 225 degree turn about world up, then puts the
    /// original rotation back, so the handle ends up where it started.
    /// </summary>
    public void Init()
    {
        transform = GetComponent<Transform>();

        _defaultRotation = transform.localEulerAngles;
        transform.Rotate(Vector3.up, 225, Space.World);
        _hiddenRotation = transform.localEulerAngles;
        transform.localEulerAngles = _defaultRotation;

        InitHandle();

        // Computed last; OnLateUpdate divides by this value, and it stays zero until Init runs.
        _sqrMaxReticleDist = _maxReticleDist * _maxReticleDist;
    }

    private void OnEnable()
    {
        ReticleManager.OnObjectHoverEnter   += OnHoverEnter;
        ReticleManager.OnObjectHoverExit    += OnHoverExit;

        Reticle.OnObjectSelected            += OnSelected;
    }

    private void OnDisable()
    {
        ReticleManager.OnObjectHoverEnter   -= OnHoverEnter;
        ReticleManager.OnObjectHoverExit    -= OnHoverExit;

        Reticle.OnObjectSelected            -= OnSelected;
        Reticle.OnObjectDeselected          -= OnDeselected;

        UnsubscribeFromLateUpdate();
    }

    private void InitHandle()
    {
        // find our interactive object
        PlayerInteractiveObject[] interactiveObjects = GetComponentsInParent<PlayerInteractiveObject>();
        // GetComponentsInParent searches from this object upward, so when several ancestors match,
        // the last match (the outermost one) is kept.
        for (int i = 0; i < interactiveObjects.Length; i++)
        {
            if (interactiveObjects[i].GetInteractionType() == handleType)
            {
                _InteractiveObject = interactiveObjects[i];
            }
        }
       
        // set the handle mesh
        _handleRenderer = GetComponent<MeshRenderer>();
        if (_handleRenderer == null)
        {
            _handleRenderer = gameObject.AddComponent<MeshRenderer>();
        }
        SetHandleSkin();
        // Read after SetHandleSkin, so this is the manager's shared material; RemoveHighlight and
        // RestoreMaterial return to it.
        _normalMaterial = _handleRenderer.sharedMaterial;

        // set the handle sprite
        switch (handleType)
        {
            // The type-specific lookups below replace the match found by the loop whenever they
            // find a component, and Mover tries PlayerMover, then PlayerSplineMover, then
            // PlayerGroundMover.
            case PlayerInteractiveObject.Type.Mover:
                _InteractiveObject = GetComponentInParent<PlayerMover>();
                if (!_InteractiveObject)
                    _InteractiveObject = GetComponentInParent<PlayerSplineMover>();
                if (!_InteractiveObject)
                    _InteractiveObject = GetComponentInParent<PlayerGroundMover>();
                // The arrow art is loaded from Resources and parented under the handle; Kid
                // handles get no art, so every later use of _handleArt checks for null.
                _handleArt = Instantiate(Resources.Load("MoverHandleArt", typeof(HandleArt)), transform.position, Quaternion.identity) as HandleArt;
                _handleArt.transform.MakeZeroedChildOf( transform );
                break;
            case PlayerInteractiveObject.Type.Rotator:
                _InteractiveObject = GetComponentInParent<PlayerRotator>();
                _handleArt = Instantiate(Resources.Load("RotatorHandleArt", typeof(HandleArt)), transform.position, Quaternion.identity) as HandleArt;
                _handleArt.transform.MakeZeroedChildOf( transform );
                break;
            case PlayerInteractiveObject.Type.Kid:
                _InteractiveObject = GetComponentInParent<Nudge>();
                break;
            default:
                break;
        }
    }

    private void SetHandleSkin()
    {
        _handleFilter = GetComponent<MeshFilter>();

        if (_handleFilter == null)
        {
            _handleFilter = gameObject.AddComponent<MeshFilter>();
        }

        bool setMaterial = true;

        // Returning here leaves _handleLock unset, so no lock child is created for a handle with
        // no skin.
        if (handleSkin == HandleSkin.None)
        {
            Debug.LogError("HandleSkin is not set on handle " + this.gameObject.name + ", so it will not be drawn with a material!", this);
            setMaterial = false;
            return;
        }

        // create and setup the handle lock
        _handleLock = new GameObject().transform;
        _handleLock.MakeZeroedChildOf( transform );
        _handleLock.gameObject.AddComponent<MeshFilter>().sharedMesh = InteractiveObjectManager.instance.GetLockMesh();

        switch (handleType)
        {
            case PlayerInteractiveObject.Type.Mover:
                _handleFilter.sharedMesh = InteractiveObjectManager.instance.GetMoverMesh(handleSkin);
                break;
            case PlayerInteractiveObject.Type.Rotator:
                _handleFilter.sharedMesh = InteractiveObjectManager.instance.GetRotatorMesh(handleSkin);
                // Only the rotator's lock is turned 45 degrees about its local Y axis.
                _handleLock.localEulerAngles = new Vector3(0, 45, 0);
                break;
            default: break;
        }

        // get and set the material
        if (setMaterial)
        {
            _handleRenderer.sharedMaterial = InteractiveObjectManager.instance.GetMaterial();
            // The lock shares the handle's material so both render alike.
            _handleLock.gameObject.AddComponent<MeshRenderer>().sharedMaterial = _handleRenderer.sharedMaterial;
        }

        // The lock starts at zero scale and stays invisible until Hide grows it.
        _handleLock.localScale = Vector3.zero;
    }

    // manipulate the arrow sprite
    public void ShowSprite()
    {
        if (_handleArt != null)
        {
            _handleArt.gameObject.SetActive( true );
            _handleArt.Show();
        }
    }

    public void HideSprite()
    {
        if (_handleArt != null)
        {
            _handleArt.Hide();
        }
    }

    // highlight/unhighlight
    public void AddHighlight(Material hoverMat)
    {
        if (_handleRenderer != null) _handleRenderer.sharedMaterial = hoverMat;
    }

    public void RemoveHighlight()
    {
        if(_handleRenderer != null)
            _handleRenderer.sharedMaterial = _normalMaterial;
        HideSprite();
    }

    // animate the handles out from their centers or show/hide the lock.
    public void Show(float time = 0.5f)
    {
        // shrink the lock
        transform.DOKill();
        _handleLock.DOKill();
        transform.DOScale(1f, time).SetEase(Ease.InBack);

        // grow the static handle / shrink the lock
        if (_handleLock != null)
        {
            _handleLock.DOScale(Vector3.zero, time/2).SetEase(Ease.InOutQuad);
        }
    }

    /// <summary>
    /// With the default 0.5 s, the handle shrinks to (0.5, 1, 0.5) in 0.25 s, then the lock grows
    /// to 1.5 from 0.25 s to 0.5 s and spawns its effect; with playFX false the lock snaps to 1.5
    /// with no effect.
    /// </summary>
    public void Hide(float time = 0.5f, bool playFX = true)
    {
        transform.DOKill();
        _handleLock.DOKill();
        // loosen static handle
        transform.DOScale(_lockedScale, time /2).SetEase(Ease.InBack);

        // grow the handle lock.
        if (playFX)
        {
            if (_handleLock != null)
            {
                // hide the static handle first
                _handleLock.DOScale((1.5f), time /2).SetEase(Ease.InOutQuad).SetDelay(time/2).OnComplete(PlayHandleLockFX);
            }
        }
        else if (_handleLock != null)
        {
            _handleLock.localScale = Vector3.one * 1.5f;
        }
    }

    private void PlayHandleLockFX()
    {
        // The pooled effect appears 0.3 units along the handle's up axis, is parented under the
        // lock, and is turned to (90, 0, 0) locally.
        PoolBoss.Spawn("VFX-Handle-Lock", transform.position + (transform.up * 0.3f), Quaternion.identity, _handleLock).localEulerAngles = _handleLockFXOrientation;
    }

    public PlayerInteractiveObject GetInteractiveObject()
    {
        return _InteractiveObject;
    }

    // SUBSCRIPTIONS & CALLBACKS
    private void OnHoverEnter(GameObject g)
    {
        if (g != _InteractiveObject.gameObject)
            return;

        SubscribeToLateUpdate();
    }

    /// <summary>
    /// Leaving hover stops the per-frame check and releases the closest-handle claim, whichever
    /// handle held it.
    /// </summary>
    private void OnHoverExit(GameObject g)
    {
        if (g != _InteractiveObject.gameObject)
            return;

        UnsubscribeFromLateUpdate();

        _InteractiveObject.SetClosestHandle(null);
    }

    /// <summary>
    /// Once the object is selected the handle stops competing for closest, listens for deselection,
    /// and shrinks its art away.
    /// </summary>
    private void OnSelected(GameObject g)
    {
        if (g != _InteractiveObject.gameObject)
            return;

        UnsubscribeFromLateUpdate();

        Reticle.OnObjectDeselected += OnDeselected;

        // Only Mover and Rotator handles have art.
        if (_handleArt != null) _handleArt.Hide(true);
    }

    private void OnDeselected(GameObject g)
    {
        if (g != _InteractiveObject.gameObject)
            return;

        // Unsubscribed at once so this callback runs once per selection.
        Reticle.OnObjectDeselected -= OnDeselected;

        // If the reticle is still over this object, per-frame tracking resumes; otherwise it is
        // treated as a hover exit.
        if (ReticleManager.instance.HasHoveredInteractiveObject() && ReticleManager.instance.GetHoveredInteractiveObject() == _InteractiveObject)
        {
            OnHoverEnter(_InteractiveObject.gameObject);
        }
        else
        {
            OnHoverExit(_InteractiveObject.gameObject);
        }
    }

    private void OnLateUpdate()
    {
        // An object that can't be selected keeps no closest handle, so this handle drops its claim
        // if it holds it.
        if (!_InteractiveObject.CanBeSelected())
        {
            if (_InteractiveObject.GetClosestHandle() == this)
            {
                _InteractiveObject.SetClosestHandle(null);
            }
            return;
        }

        // the handle art should always face the reticle (distance doesn't really matter)
        _sqrDistanceToReticle = (transform.position - ReticleManager.instance.transform.position).sqrMagnitude;
        // Art opacity follows the squared ratio: a handle 0.6 units away gives 0.36 / 0.5625 =
        // 0.64, which HandleArt clamps to the 0.5 to 1 range.
        if (_handleArt != null) _handleArt.transform.FaceCamera();
        if (_handleArt != null) _handleArt.UpdateRenderer(_sqrDistanceToReticle / _sqrMaxReticleDist);
    
        // check if we're close enough to the reticle
        if (_sqrDistanceToReticle <= _sqrMaxReticleDist)
        {
            // close, are we the closest?
            if (_InteractiveObject.GetClosestHandle() != this)
            {
                _InteractiveObject.SetClosestHandle(this);
            }
        }
        else
        // not close
        {
            // but we were last frame
            if (_InteractiveObject.GetClosestHandle() == this)
            {
                _InteractiveObject.SetClosestHandle(null);
            }
        }
    }

    private void SubscribeToLateUpdate()
    {
        _lateUpdateSubscribe++;
        // Removing a delegate that was never added does nothing, so OnDisable can always call the
        // unsubscribe safely.
        UpdateManager.OnLateUpdate += OnLateUpdate;
    }

    private void UnsubscribeFromLateUpdate()
    {
        _lateUpdateUnsubscribe++;
        UpdateManager.OnLateUpdate -= OnLateUpdate;
    }

    #region externals

    public void RestoreMaterial()
    {
        _handleRenderer.sharedMaterial = _normalMaterial;
    }
    #endregion

    /// <summary>
    /// Editor preview: the mover or rotator mesh is loaded by its resource path and drawn in the
    /// handle's own position, rotation and scale, plus an icon.
    /// </summary>
    private void OnDrawGizmos()
    {
        Transform tf = GetComponent<Transform>();
        Matrix4x4 mat = Matrix4x4.TRS(tf.position, tf.rotation, tf.lossyScale);
        Gizmos.matrix = mat;
        switch (handleType)
        {

            case PlayerInteractiveObject.Type.Mover:
                Gizmos.DrawMesh((Mesh)Resources.Load(InteractiveObjectManager.forHandleMoverWood, typeof(Mesh)), Vector3.zero);
                Gizmos.DrawIcon(tf.position, "moverGizmo.png");
                break;
            case PlayerInteractiveObject.Type.Rotator:
                Gizmos.DrawMesh((Mesh)Resources.Load(InteractiveObjectManager.forHandleRotatorWood, typeof(Mesh)), Vector3.zero);
                Gizmos.DrawIcon(tf.position, "rotatorGizmo.png");
                break;
            default: break;
        }

    }
}
