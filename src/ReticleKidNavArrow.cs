/*
 * Lets the player steer the child character with the reticle. A coroutine measures the squared
 * distance from the reticle to the child every second frame, sets an in-range flag, raises static
 * range events and picks a target scale for the shared ReticlePointer. StartMovement gives the
 * reticle transform to the child's controller as a destination, and ActivateNavArrow switches a
 * guide arrow into a moving state whose colour follows the distance and whose size follows the
 * child's speed. OnLateUpdate places the arrow at the child each frame. When the child can no
 * longer move, or navigation is paused, DeactivateNavArrow returns the arrow to its idle animated
 * state. Show and Hide kill earlier tweens on the same targets before starting new ones, so only
 * one tween per target runs.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;

public class ReticleKidNavArrow : Reticle
{
    /// <summary>
    /// Singleton handle assigned in Awake; if several instances exist, the one that woke last wins.
    /// </summary>
    public static ReticleKidNavArrow instance;

    #region Delegates
    public delegate void ReticleEnterKidRange();

    public delegate void ReticleLeftKidRange();

    public delegate void KidMovementStart();

    public delegate void KidMovementEnd();
    #endregion

    #region Settings
    

    public Transform reticleArrowTransform;

    [Header("Arrow Settings")] 
    public Color normalColor;
    public Color movingColor;
    public Sprite interactionSprite;
    public Transform kidArrowContainer;
    public Sprite[] joystickArrowSprites;

    [Header("Kid Navigation Settings")]
    [SerializeField]
    private float _maxKidInteractionDistance;
    
    /// <summary>
    /// The setter also updates the cached square, so distance checks use the new radius at once.
    /// For example, setting 3 stores 9.
    /// </summary>
    public float MaxKidInteractionDistance
    {
        get => _maxKidInteractionDistance;
        set
        {
            _maxKidInteractionDistance = value;
            _maxInteractionDistanceSqr = _maxKidInteractionDistance * _maxKidInteractionDistance;
        }
    }

    /// <summary>
    /// Static, so listeners subscribe without holding the instance. Each event is null-checked
    /// before it is raised.
    /// </summary>
    public static ReticleEnterKidRange OnReticleEnteredKidRange;
    public static ReticleLeftKidRange OnReticleLeftKidRange;

    public static KidMovementStart OnKidMovementStart;
    public static KidMovementEnd OnKidMovementEnd;
    #endregion

    public bool alwaysAllowMovementCommands = true;

    #region Private Variables
    /// <summary>
    /// Squared radius compared against sqrMagnitude, which avoids a square root every check. A
    /// radius of 3 gives 9, so a reticle 2.5 units away (6.25) counts as in range.
    /// </summary>
    private float _maxInteractionDistanceSqr;
    private float _lastInteractionDistanceSqr;
    
    private bool _withinRange;
    private bool _allowInteractions = true;
    /// <summary>
    /// Gates the AnimateGuideArrow loop and is the state ToggleGuide compares against; ToggleGuide
    /// does nothing if the value is unchanged.
    /// </summary>
    private bool _showGuide = true;
    private bool _isNavigable;
    private bool _isMovingKid;

    private Coroutine _distanceCheckRoutine;
    private Coroutine _ArrowUpdateRoutine;
    private Coroutine _kidRotationRoutine;
    private Coroutine _guideDistanceRoutine;

    private SpriteRenderer _kidArrowSpriteRenderer;
    private SpriteRenderer _reticleArrowSpriteRenderer;
    private Sprite _activeSprite;

    private bool _shouldBillboard;

    private Vector3 _initialArrowScale;
    private Vector3 _offsetVector = new Vector3(0, 0.1f, 0);
    
    private Quaternion _kidArrowRotation;    

    private float _reticleArrowCatchupRate;
    private float _transitionTime = 0.2f;

    /// <summary>
    /// Cached and yielded on every animation step rather than creating a new wait object each time.
    /// </summary>
    private WaitForSeconds _arrowAnimationUpdateTime = new WaitForSeconds(0.2f);
    #endregion

    #region Pointer Reticle Scale Information

    /// <summary>
    /// Static, so these scales are shared by all instances and read from the pointer once in Awake.
    /// </summary>
    private static float _defaultPointerReticleScale;
    private static float _nearPointerReticleScale;

    /// <summary>
    /// Set to the near scale when in range and to the default otherwise; Show and
    /// DeactivateNavArrow tween the pointer to it.
    /// </summary>
    private float _targetReticlePointerScale;

    #endregion

    private Coroutine _arrowAnimationRoutine;

    
    #region MonoBehaviour
    
    protected override void Awake()
    {
        base.Awake();
        instance = this;
        
        // The serialized radius is squared here because the inspector value bypasses the property
        // setter.
        _maxInteractionDistanceSqr = _maxKidInteractionDistance * _maxKidInteractionDistance;
        
        // Detaching both transforms puts them in world space, so they no longer follow this
        // object; OnLateUpdate positions the kid arrow itself.
        kidArrowContainer.parent = null;
        reticleArrowTransform.parent = null;

        _kidArrowSpriteRenderer = kidArrowContainer.GetComponentInChildren<SpriteRenderer>();
        
        _defaultPointerReticleScale = ReticlePointer.instance.transform.localScale.x;
        // With a default pointer scale of 1, the near scale is 0.8, so the pointer shrinks while
        // the reticle is in range of the child.
        _nearPointerReticleScale = _defaultPointerReticleScale * 0.8f;

        // Hide runs after the pointer scales are read, so it tweens the pointer to its default scale.
        Hide();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void Start()
    {
        base.Start();
        _distanceCheckRoutine = StartCoroutine(CheckDistanceFromKid());
    }

    /// <summary>
    /// Runs only while interactions are allowed. Once SetCanInteract(false) clears the flag, the
    /// loop ends at its next check, and SetCanInteract(true) starts a new one.
    /// </summary>
    IEnumerator CheckDistanceFromKid()
    {
        while (_allowInteractions)
        {
            
            _lastInteractionDistanceSqr = (ReticleManager.instance.transform.position - Kid.instance.transform.position).sqrMagnitude;

            if (_lastInteractionDistanceSqr > _maxInteractionDistanceSqr)
            {
                ToggleWithinRange(false);
            }
            
            else
            {
                ToggleWithinRange(true);
            }
            
            // Two yields make the check run every second frame instead of every frame.
            yield return null;
            yield return null;
        }
        
    }
    
    /// <summary>
    /// Acts only when the state changes, so the events and the reticle type update fire once per
    /// crossing rather than on every check.
    /// </summary>
    private void ToggleWithinRange(bool val)
    {
        if (_withinRange == val)
            return;

        _withinRange = val;

        if (val)
        {
            _targetReticlePointerScale = _nearPointerReticleScale;
            
        }
            

        else
        {
            _targetReticlePointerScale = _defaultPointerReticleScale;
        }
            

        UpdateReticleState();
    }
    
    private void UpdateReticleState()
    {
        ReticleManager.instance.UpdateReticleType();

        // Entering needs both conditions. Disabling interactions while in range therefore raises
        // the left event.
        if (_withinRange && _allowInteractions)
        {
            if (OnReticleEnteredKidRange != null)
                OnReticleEnteredKidRange();
        }

        else
        {
            if (OnReticleLeftKidRange != null)
                OnReticleLeftKidRange();
        }
    }
    #endregion
        
    public bool CanInteract()
    {
        // can interact if within maximum radius
        if (!_withinRange)
            return false;

        // cannot interact if interactions are disabled
        return _allowInteractions;
    }

    // check the surface slope under the reticle and make sure it doesn't exceed kid ability
    public bool IsSlopeWalkableAtReticlePosition()
    {
        // The angle between the surface normal under the reticle and world up gives the slope. A
        // 30° normal against a 45° limit is walkable, and an angle equal to the limit also passes.
        return Vector3.Angle(ReticleManager.instance.GetHitInfo().normal, Vector3.up) <=
               Kid.instance.Controller.GetSlopeLimit();
    }

    public bool CanMove()
    {
        // can move if reticle pointer is within radius
        if (!_withinRange)
            return false;

        // can move if interactions are currently enabled
        if (!_allowInteractions)
            return false;

        // The checks run in order: a child on a ladder, or the always-allow flag, skips the slope
        // test, which is reached only when neither applies.
        if (Kid.instance.Controller.IsOnLadder())
            return true;

        if (alwaysAllowMovementCommands)
            return true;

        return IsSlopeWalkableAtReticlePosition();
    }

    #region Enable/Disable Interactions

    public void SetCanInteract(bool on)
    {
        if (_allowInteractions == on)
            return;

        _allowInteractions = on;

        // Enabling restarts the distance coroutine, which then raises the range events itself.
        // Disabling raises the left event straight away, because the coroutine stops without
        // another check.
        if (_allowInteractions)
            _distanceCheckRoutine = StartCoroutine(CheckDistanceFromKid());
        else
            UpdateReticleState();
    }

    public bool IsWithinRange()
    {
        return _withinRange;
    }

    public bool IsMovingKid()
    {
        return _isMovingKid;
    }

    #endregion

    #region Reticle And Kid Arrow Transitions and Billboarding

    protected override void Show()
    {
        base.Show();
        // The catch-up rate is reset before its hash is used as a tween id, so the kill targets
        // tweens stored under the hash of zero.
        _reticleArrowCatchupRate = 0;
        
        DOTween.Kill(kidArrowContainer);
        DOTween.Kill(_kidArrowSpriteRenderer);
        DOTween.Kill(_reticleArrowSpriteRenderer);
        DOTween.Kill(_reticleArrowCatchupRate.GetHashCode());

        _kidArrowSpriteRenderer.enabled = true;
        
        // The flag must be true before AnimateGuideArrow starts, or its loop ends at once.
        _showGuide = true;
        kidArrowContainer.DOScale(0.5f, _transitionTime);
        _kidArrowSpriteRenderer.DOFade(0.75f, _transitionTime);
        // An animation still running is stopped first, so only one runs.
        if (_arrowAnimationRoutine != null)
            StopCoroutine(_arrowAnimationRoutine);
        _arrowAnimationRoutine = StartCoroutine(AnimateGuideArrow());
        
        DOTween.Kill(ReticlePointer.instance.transform);
        // The pointer goes to the near or default scale depending on whether the reticle is in
        // range.
        ReticlePointer.instance.transform.DOScale(_targetReticlePointerScale, 0.15f);
        ReticlePointer.instance.ToggleGlow(true);
        
        
    }

    protected override void Hide()
    {
        base.Hide();

        if (_guideDistanceRoutine != null)
            StopCoroutine(_guideDistanceRoutine);
        
        DOTween.Kill(_reticleArrowCatchupRate.GetHashCode());
        // Fades the arrow to zero and disables its renderer once the scale tween completes, unless
        // the guide is already hidden.
        ToggleGuide(false);

        _reticleArrowCatchupRate = 0;
        if (_kidRotationRoutine != null)
            StopCoroutine(_kidRotationRoutine);

        if (_arrowAnimationRoutine != null)
            StopCoroutine(_arrowAnimationRoutine);
        
        DOTween.Kill(ReticlePointer.instance.transform);
        ReticlePointer.instance.transform.DOScale(_defaultPointerReticleScale, 0.15f);
        ReticlePointer.instance.ToggleGlow(false);
    }

    public void ActivateNavArrow()
    {
        DOTween.Kill(_kidArrowSpriteRenderer);
        DOTween.Kill(kidArrowContainer);

        // Clearing the flag first makes the following ToggleGuide(true) see a change, so it
        // restarts the animation and enables the renderer instead of returning early.
        _showGuide = false;
        _isMovingKid = true;

        if (_kidRotationRoutine != null) StopCoroutine(_kidRotationRoutine);
        ToggleGuide(true);

        _kidArrowSpriteRenderer.color = movingColor;
        ReticlePointer.instance.SetColor(movingColor);

        if (OnKidMovementStart != null)
            OnKidMovementStart();
        
        DOTween.Kill(ReticlePointer.instance.transform);
        ReticlePointer.instance.transform.DOScale(_defaultPointerReticleScale * 0.75f, 0.15f);
        MasterAudio.PlaySound3DAtTransform("ui_kidNavigation_start", Kid.instance.transform);
        _guideDistanceRoutine = StartCoroutine(CheckGuideDistance());
    }

    public void DeactivateNavArrow()
    {
        if (_guideDistanceRoutine != null)
            StopCoroutine(_guideDistanceRoutine);
        
        DOTween.Kill(ReticlePointer.instance.transform);
        ReticlePointer.instance.transform.DOScale(_targetReticlePointerScale, 0.15f);
        
        // The tweens started by this call are killed a few lines below, so the fade-out and its
        // OnComplete renderer disable do not run and the arrow stays visible.
        ToggleGuide(false);
        
        if (_guideDistanceRoutine != null)
            StopCoroutine(_guideDistanceRoutine);

        DOTween.Kill(_kidArrowSpriteRenderer);
        DOTween.Kill(kidArrowContainer);
        _kidArrowSpriteRenderer.enabled = true;
        
        kidArrowContainer.DOScale(0.5f, _transitionTime);

        _isMovingKid = false;

        _kidArrowSpriteRenderer.color = normalColor;
        ReticlePointer.instance.SetColor(Color.white);

        // Set directly instead of through ToggleGuide, so no fade or renderer toggle happens
        // before the animation restarts.
        _showGuide = true;

        if (OnKidMovementEnd != null)
            OnKidMovementEnd();
        
        MasterAudio.PlaySound3DAtTransform("ui_kidNavigation_end", Kid.instance.transform);
        if (_arrowAnimationRoutine != null)
            StopCoroutine(_arrowAnimationRoutine);
        
        _arrowAnimationRoutine = StartCoroutine(AnimateGuideArrow());
    }
    
    private void DisableArrowSpriteRenderers()
    {
    }

    private void DisableGuideSpriteRenderer()
    {
        _kidArrowSpriteRenderer.enabled = false;
    }

    /// <summary>
    /// Runs every frame until it is stopped. It eases the arrow toward a target at a rate of
    /// deltaTime × 10, about 0.17 per frame at 60 fps.
    /// </summary>
    IEnumerator CheckGuideDistance()
    {
        while (true)
        {
            var sqrDistance = (ReticleManager.instance.transform.position - Kid.instance.transform.position).sqrMagnitude;

            // Beyond the radius, the arrow moves toward the full moving colour, including that
            // colour's own alpha.
            if (sqrDistance > _maxInteractionDistanceSqr)
            {
                _kidArrowSpriteRenderer.color = Color.Lerp(_kidArrowSpriteRenderer.color, movingColor,
                    Time.deltaTime * 10);
            }

            else if (sqrDistance < _maxInteractionDistanceSqr/2)
            {
                _kidArrowSpriteRenderer.color = Color.Lerp( _kidArrowSpriteRenderer.color,
                    new Color(movingColor.r, movingColor.g, movingColor.b, 0.5f), Time.deltaTime * 10);
            }

            else
            {

                // Between those bands, the alpha is the ratio of squared distances, running from
                // 0.5 to 1. A distance of 3 with a radius of 4 gives 9 / 16 = 0.5625.
                _kidArrowSpriteRenderer.color = Color.Lerp(  _kidArrowSpriteRenderer.color, new Color(movingColor.r, movingColor.g, movingColor.b, sqrDistance / _maxInteractionDistanceSqr),
                    Time.deltaTime * 10);
                
            }

            // The arrow grows with the child's speed, clamped so its scale stays between 0.5 and
            // 1.
            kidArrowContainer.transform.localScale = Vector3.Lerp(kidArrowContainer.transform.localScale,
                Vector3.one * Mathf.Clamp(Kid.instance.Controller.GetSpeed(), 0.5f, 1f), Time.deltaTime * 10);
                
            yield return null;
        }
    }

    private void ToggleGuide(bool on)
    {
        if (_showGuide == on)
            return;

        _showGuide = on;

        if (_showGuide)
        {
            if (_arrowAnimationRoutine != null)
                StopCoroutine(_arrowAnimationRoutine);
            _arrowAnimationRoutine = StartCoroutine(AnimateGuideArrow());
            DOTween.Kill(kidArrowContainer);
            _kidArrowSpriteRenderer.enabled = true;
        }
        else
        {
            if (_arrowAnimationRoutine != null)
                StopCoroutine(_arrowAnimationRoutine);
            
            DOTween.Kill(kidArrowContainer);
            DOTween.Kill(_kidArrowSpriteRenderer);
            _kidArrowSpriteRenderer.DOFade(0, _transitionTime);
            kidArrowContainer.DOScale(0.5f, _transitionTime)
                .OnComplete(DisableGuideSpriteRenderer);
        }
    }

    #endregion

    #region routines

    /// <summary>
    /// Every 0.2 seconds it shows the next sprite, wrapping to the first. It needs at least one
    /// sprite in joystickArrowSprites, and it ends after the wait on which _showGuide is found
    /// false.
    /// </summary>
    IEnumerator AnimateGuideArrow()
    {
        int i = 0;
        Vector3 scale = Vector3.one;
        while (_showGuide)
        {
            yield return _arrowAnimationUpdateTime;
            scale = _kidArrowSpriteRenderer.transform.localScale;
            _kidArrowSpriteRenderer.sprite = joystickArrowSprites[i];
            i++;
            if (i == joystickArrowSprites.Length)
                i = 0;

            // The integer Random.Range excludes its upper bound, so flipRoll is -1 or 0. That gives an
            // even chance of mirroring the arrow horizontally, and the flip applies to the current
            // scale, so it accumulates.
            var flipRoll = Random.Range(-1, 1);

            if (flipRoll < 0)
                scale.x *= -1f;

            _kidArrowSpriteRenderer.transform.localScale = scale;
        }
    }
    #endregion

    #region Update
    protected override void OnLateUpdate()
    {
        // A moving arrow is stopped once when the child can no longer move.
        if (_isMovingKid && !Kid.instance.Controller.CanMove())
        {
            DeactivateNavArrow();
            ReticleManager.instance.UpdateReticleType();
        }

        if (_shouldBillboard)
        {
            transform.FaceCamera();
        }

        // Placed slightly above the child each frame, because the container was detached in Awake.
        kidArrowContainer.position = Kid.instance.transform.position + _offsetVector;
        // The reticle's height is replaced by the arrow's own, so the arrow turns only around the
        // vertical axis. The rotation eases toward the reticle at deltaTime × 5.
        _kidArrowRotation = Quaternion.Slerp(kidArrowContainer.rotation, Quaternion.LookRotation(new Vector3(
                       ReticleManager.instance.transform.position.x, kidArrowContainer.position.y,
                       ReticleManager.instance.transform.position.z) - kidArrowContainer.position),
                   Time.deltaTime * 5);

        kidArrowContainer.rotation = _kidArrowRotation;
        
        
    }
    #endregion

    /// <summary>
    /// The passed object is ignored; listeners receive whatever the ReticleManager currently
    /// reports as hovered.
    /// </summary>
    public override void DeselectObject(GameObject go)
    {
        if (OnObjectDeselected != null)
            OnObjectDeselected(ReticleManager.instance.GetHoveredObject());
    }

    public void PauseNavigationControl(bool pause)
    {
        if (pause)
        {
            // Disabling interactions first raises the left-range event before the arrow is reset
            // and hidden.
            SetCanInteract(false);
            DeactivateNavArrow();
            Hide();
        }
        else
        {
            SetCanInteract(true);

            // On resume, movement starts again only if the main button is still held and the
            // reticle is not over an important hand object or an interactive object.
            if (PlayerInput.instance.IsPressingMainButton() && !ReticleHand.instance.IsHoveringOverImportantHandObject() &&
                !ReticleManager.instance.HasHoveredInteractiveObject())
            {
               StartMovement();
            }
        }
    }

    public void StartMovement()
    {
        // Does nothing if the child already has a destination or cannot currently be controlled.
        if (Kid.instance.Controller.HasDestinationTransform())
            return;

        if (!Kid.instance.Controller.CanControl())
            return;

        ThirdPersonFollowCamera.instance.SetRooted(false);
        // The reticle transform itself is the destination, so the child keeps following it as the
        // reticle moves.
        Kid.instance.Controller.AddContinuousDestination(ReticleManager.instance.transform);
        Kid.instance.Controller.SetDestinationTransform(ReticleManager.instance.transform, false, 0.2f);
        ActivateNavArrow();
        // Switches the reticle to the navigation layer mask after the arrow enters its moving
        // state.
        ReticleManager.instance.SetLayerMask(ReticleManager.LayerMaskTypes.Navigation);
    }

    public void ToggleParticleTrail(bool on)
    {
    }
}
