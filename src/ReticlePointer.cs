/*
 * Sprite reticle that sits as a zeroed child of the manager's transform, so the manager's
 * positioning moves it while it handles only orientation and appearance. Each late update it faces
 * the hit surface's normal when orientToSurface is set and something was hit, and faces the camera
 * otherwise. It grows to 1.5 times its size while hovering a kid-interaction object, and others
 * drive its pulse, glow and colour through DOTween helpers.
 */
using UnityEngine;
using DG.Tweening;
using PrineVia;
using System;


//logic for reticles, such as positioning and appearance physics
//actual reticles and reticle definitions are all instantiated and managed by reticle manager
public class ReticlePointer : Reticle
{
    [Serializable]
    public struct ReticleDefinition
    {
        public Sprite sprite;
        public Color color;
    }
    #region vars
    #region public
    //default pointer settings to edit in scene
    public ReticleDefinition normal;
    #endregion

    #region protected
    private SpriteRenderer _spriteRenderer;
    private bool _pulsing;
    private bool _interactionMode;
    private float _pulseDuration = 0.25f;
    private float _pulseAmount = 1.05f;
    private int _pulseVibrato = 4;
    #endregion

    #region private
    public static ReticlePointer instance;
    public SpriteRenderer glow;
    #endregion

    #endregion

    /// <summary>
    /// Needs ReticleManager.instance and its transform to be set already, which the manager ensures
    /// by setting them before it instantiates this.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        instance = this;
        transform.MakeZeroedChildOf(ReticleManager.instance.transform);
        _spriteRenderer = GetComponent<SpriteRenderer>();
    }

    //need to use on enable to push this to late update list for active objects only
    protected override void OnEnable()
    {
        base.OnEnable();
        UpdateManager.OnLateUpdate += OnLateUpdate;
    }

    #region reticle modifiers
    /// <summary>
    /// show or hide the reticle
    /// </summary>
    protected override void Show()
    {
        _isActive = true;
        _spriteRenderer.enabled = true;
    }
    protected override void Hide()
    {
        _isActive = false;
        _spriteRenderer.enabled = false;
    }
    #endregion

    #region Overrides
    protected override bool OnReticleChanged(ReticleInteractionType newType)
    {
        return false;
    }

    #endregion

    //for pointer reticle, we need to orient to camera
    protected override void OnLateUpdate()
    {
        if (settings.orientToSurface)
        {
            if (ReticleManager.instance.GetRaycastHit().collider != null)
            {
                transform.rotation = Quaternion.LookRotation(ReticleManager.instance.GetRaycastHit().normal);
            }
            else
            {
                transform.FaceCamera();
            }
        }
        else
        {
            transform.FaceCamera();
        }
        // The mode is updated only while something is hovered, so the size keeps its last state
        // when nothing is.
        if (ReticleManager.instance.GetHoveredObject() != null)
        {
            if (ReticleManager.instance.GetHoveredObject().layer == Layers.kidInteraction)
            {
                ToggleInteractionMode(true);
            }
            else
            {
                ToggleInteractionMode(false);
            }
        }
    }

    private void ToggleInteractionMode(bool on)
    {
        // Tweens run only on an actual change, and DOKill drops any running scale tween so
        // opposite toggles don't overlap.
        if(_interactionMode == on)
        {
            return;
        }
        _interactionMode = on;
        if (on)
        {
            transform.DOKill();
            transform.DOScale(_initialScale * 1.5f,0.2f);
        }
        else
        {
            transform.DOKill();
            transform.DOScale(_initialScale, 0.2f);
        }
    }

    /// <summary>
    /// pulses reticle, things can pulse in a handful of ways
    /// </summary>
    public virtual void Pulse()
    {
        if (_pulsing)
        {
            return;
        }
        // The punch ignores Time.timeScale because of SetUpdate(true), and _pulsing blocks another
        // pulse until this one completes.
        transform.DOPunchScale(Vector3.one * _pulseAmount, _pulseDuration, _pulseVibrato).OnStart(() =>
        {
            SetPulsing(true);
        }).OnComplete(() =>
        {
            SetPulsing(false);
        }).SetUpdate(true);
    }
    public virtual void ToggleSpriteRenderer(bool on)
    {
        _spriteRenderer.enabled = on;
    }
    public virtual void SetColor(Color color)
    {
        _spriteRenderer.color = color;
    }
    public void ToggleGlow(bool on)
    {
        // The renderer is enabled before fading so a fade-in is visible, and a fade-out disables
        // it again on completion.
        glow.enabled = true;
        //handle tweens concurrently
        glow.DOKill();
        if (on)
        {
           glow.DOFade(1f,0.15f);
        }
        else
        {
            glow.DOFade(0f, 0.15f).OnComplete(DisableGlow);
        }
    }
    protected void SetGraphic(Sprite sprite)
    {
        _spriteRenderer.sprite = sprite;
    }
    protected void SetPulsing(bool val)
    {
        if (!val)
        {
            // Ending a pulse snaps the scale back to one.
            transform.localScale = Vector3.one;
        }
        _pulsing = val;
    }
    protected void DisableGlow()
    {
        glow.enabled = false;
    }
}
