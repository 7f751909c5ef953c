/*
 * A selectable 2D camera point that glows while it is on screen and pulses rings while it is
 * hovered. Awake builds three alpha variants of color and gathers child sprites and colliders for
 * ToggleRenderers and ToggleColliders. Becoming visible starts a PulseGlow tween chain that
 * re-arms itself until the sprite becomes invisible. Reticle hover events start and stop the
 * PulseRings coroutine through the shared _pulse flag. A reticle selection of this object is
 * passed to CameraPoint2DManager.SetActiveCameraPoint.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using PrineVia;
using UnityEngine;

public class CameraPoint2D : MonoBehaviour
{
    public Color32 color;
    public SpriteRenderer glowSprite;
    public SpriteRenderer[] ringSprites;

    private float _pulseSize = 1.25f;
    private float _pulseDuration = 2f;

    /// <summary>
    /// Built in Awake from color through WithAlpha, using alpha 0, 50 and 150 out of 255.
    /// </summary>
    private Color32 _transparentColor, _semiTransparentColor, _hoverColor;

    private bool _pulse, _visible;

    private Coroutine _pulseRingRoutine;

    // Collections to hold the renderers and colliders that are attached directly to this gameObject or any of
    // its children
    private SpriteRenderer[] _renderers;
    private Collider[] _colliders;

    private void Awake()
    {
        _transparentColor = color.WithAlpha(0);
        _semiTransparentColor = color.WithAlpha(50);
        _hoverColor = color.WithAlpha(150);

        // Gather components
        _renderers = GetComponentsInChildren<SpriteRenderer>();
        _colliders = GetComponentsInChildren<Collider>();
    }

    /// <summary>
    /// ringSprites needs at least three entries. Each ring scales from zero to 1.25 and fades to
    /// transparent over 2 s. The next ring starts 2/3 s later, so one cycle of three rings also
    /// takes 2 s, and ring 0 restarts just as its previous tween ends.
    /// </summary>
    private IEnumerator PulseRings()
    {
        // _pulse is read only at the top of each cycle. OnHoverExit stops the coroutine directly,
        // so a cycle does not have to finish.
        while (_pulse)
        {
            ringSprites[0].transform.localScale = Vector3.zero;
            ringSprites[0].transform.DOScale(_pulseSize, _pulseDuration);
            ringSprites[0].color = color;
            ringSprites[0].DOColor(_transparentColor, _pulseDuration);

            yield return new WaitForSeconds(_pulseDuration / 3);

            ringSprites[1].transform.localScale = Vector3.zero;
            ringSprites[1].transform.DOScale(_pulseSize, _pulseDuration);
            ringSprites[1].color = color;
            ringSprites[1].DOColor(_transparentColor, _pulseDuration);

            yield return new WaitForSeconds(_pulseDuration / 3);

            ringSprites[2].transform.localScale = Vector3.zero;
            ringSprites[2].transform.DOScale(_pulseSize, _pulseDuration);
            ringSprites[2].color = color;
            ringSprites[2].DOColor(_transparentColor, _pulseDuration);

            yield return new WaitForSeconds(_pulseDuration / 3);
        }
    }

    /// <summary>
    /// The glow starts at alpha 150 when hovered and at alpha 50 otherwise. It tweens to the full
    /// color over 1 s and yoyos back, 2 s in total. OnComplete then calls PulseGlow again, so the
    /// loop lasts only while _visible stays true.
    /// </summary>
    private void PulseGlow()
    {
        if (_visible == true)
        {
            if (_pulse == true)
                glowSprite.color = _hoverColor;
            else
                glowSprite.color = _semiTransparentColor;

            // Clears any running glow tween so that a restart does not stack a second one.
            glowSprite.DOKill();
            glowSprite.DOColor(color, _pulseDuration / 2).SetLoops(2, LoopType.Yoyo).SetEase(Ease.InOutSine).OnComplete(PulseGlow);
        }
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

    private void OnBecameVisible()
    {
        // Skips repeated visibility callbacks, so only one PulseGlow chain runs at a time.
        if (_visible == false)
        {
            _visible = true;

            PulseGlow();
        }
    }

    private void OnBecameInvisible()
    {
        _visible = false;
    }

    private void OnEnable()
    {
        PrineVia.TBReticle.OnObjectSelected += OnSelected;
        PrineVia.TBReticle.OnObjectHoverEnter += OnHoverEnter;
        PrineVia.TBReticle.OnObjectHoverExit += OnHoverExit;
    }

    private void OnDisable()
    {
        PrineVia.TBReticle.OnObjectSelected -= OnSelected;
        PrineVia.TBReticle.OnObjectHoverEnter -= OnHoverEnter;
        PrineVia.TBReticle.OnObjectHoverExit -= OnHoverExit;
    }

    /// <summary>
    /// Run function when this camera point has been clicked on - tells the managers that the play
    /// wants to select this camera point.
    /// </summary>
    private void OnSelected(GameObject go)
    {
        if (go != gameObject)
            return;

        CameraPoint2DManager.SetActiveCameraPoint(this);
    }

    private void OnHoverEnter(GameObject go)
    {
        if (go != gameObject)
            return;

        // A second hover enter while pulsing would otherwise start a parallel ring coroutine.
        if (_pulse == false)
        {
            _pulse = true;

            _pulseRingRoutine = StartCoroutine(PulseRings());
        }
    }

    private void OnHoverExit(GameObject go)
    {
        if (go != gameObject)
            return;

        _pulse = false;

        // Stops new rings from being scheduled. Ring tweens that are already running play out to
        // transparent.
        StopCoroutine(_pulseRingRoutine);
    }
}
