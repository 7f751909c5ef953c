/*
 * Shows the arrow sprite of a handle, scaling and fading it in and out with tweens that share the
 * object's instance ID as their id, so each Show or Hide kills the other's tweens. SetUpdate(true)
 * lets them run regardless of Time.timeScale. When a Show finishes, a coroutine eases the sprite
 * colour toward the alpha set by UpdateRenderer; a Hide ends by deactivating the object, and
 * ShowSprite turns it back on.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using PrineVia;

public class HandleArt : MonoBehaviour
{
    // cached components
    [HideInInspector] public Transform transform;
    private SpriteRenderer _renderer;
    private Coroutine _scaleRoutine;

    private float _alpha;
    private Color _newColor;
    private float _distanceFromCamera;

    private void Awake()
    {
        transform = GetComponent<Transform>();
        _renderer = GetComponent<SpriteRenderer>();
        // At Awake _distanceFromCamera is still 0, so this hide scales the art to zero.
        Hide();
    }

    // the closer the reticle, the more transparent the art (alpha kept between 0.5 and 1)
    public void UpdateRenderer(float distance)
    {
        if (distance > 1f) distance = 1f;
        if (distance < 0.5f) distance = 0.5f;

        // Only sets the target alpha; ScaleRoutine blends toward it over the following frames.
        _newColor = new Color(_renderer.color.r, _renderer.color.g, _renderer.color.b, distance);
    }

    public void Show()
    {
        SetRelativeScale();
        DOTween.Kill(gameObject.GetInstanceID());
        transform.DOScale(0.5f * _distanceFromCamera, 0.1f).SetId(gameObject.GetInstanceID()).SetUpdate(true);
        _renderer.DOFade(0.5f * _distanceFromCamera, 0.1f).OnComplete(StartUpdating).SetId(gameObject.GetInstanceID()).SetUpdate(true);
    }

    public void Hide(bool shrink = false)
    {
        if (_scaleRoutine != null)
        {
            StopCoroutine(_scaleRoutine);
        }

        DOTween.Kill(gameObject.GetInstanceID());

        if (!shrink)
        {
            transform.DOScale(_distanceFromCamera, 0.2f).SetId(gameObject.GetInstanceID()).OnComplete(StopUpdating).SetUpdate(true);
        }
        else
        {
            transform.DOScale(0f, 0.2f).SetId(gameObject.GetInstanceID()).OnComplete(StopUpdating).SetEase(Ease.OutBounce).SetUpdate(true);
        }

        _renderer.DOFade(0f, 0.2f).SetId(gameObject.GetInstanceID()).SetUpdate(true);
    }

    private void StartUpdating()
    {
        _scaleRoutine = StartCoroutine(ScaleRoutine());
    }

    public void StopUpdating()
    {
        gameObject.SetActive(false);
    }

    private IEnumerator ScaleRoutine()
    {
        while (true)
        {
            SetRelativeScale();
            // A factor of deltaTime * 5 covers about 8% of the remaining gap per frame at 60 fps.
            _renderer.color = Color.Lerp(_renderer.color, _newColor, Time.deltaTime * 5f);
            yield return null;
        }
    }

    private void SetRelativeScale()
    {
        // Divided by 15: art 7.5 units from the rig centre gives 0.5, so Show scales it to 0.25
        // and fades it to alpha 0.25.
        _distanceFromCamera = Vector3.Distance(TBCameraRig.instance.GetTBCenter().transform.position, transform.position) / 15f;
    }
}
