/*
 * Fades by tweening the "_Fade" float on a material with DOTween while the first child object is
 * active. FadeOut runs 0 to 1 and FadeIn runs 1 to 0, and each can first face Kid.instance. Awake
 * sets the static instance and the child reference, so it must run before either fade is called.
 */
using DG.Tweening;
using UnityEngine;

public class FancyFade : MonoBehaviour
{
    public static FancyFade instance;

    [HideInInspector]
    public new Transform transform;

    public Material fadeMaterial;

    private Transform _fadeSphere;

    private void Awake()
    {
        instance = this;
        transform = GetComponent<Transform>();
        // GetChild(0) throws if this object has no child.
        _fadeSphere = transform.GetChild(0);
    }

    public void FadeOut(float fadeTime, bool lookAtKid = true, bool turnOffSphereAtEnd = false)
    {
        if (lookAtKid) transform.LookAt(Kid.instance.transform);

        // Sets the start value before showing the child, so a value left by an earlier fade is not
        // shown.
        UpdateFade(0);
        ToggleFadeSphere(true);
        // If this is false, the child stays active with _Fade at 1 after the tween.
        if (turnOffSphereAtEnd)
            DOVirtual.Float(0, 1, fadeTime, UpdateFade).OnComplete(() => { ToggleFadeSphere(false); });
        else
            DOVirtual.Float(0, 1, fadeTime, UpdateFade);
    }

    public void FadeIn(float fadeTime, bool lookAtKid = true)
    {
        if (lookAtKid) transform.LookAt(Kid.instance.transform);

        UpdateFade(1);
        ToggleFadeSphere(true);
        // The child is hidden once _Fade is back at 0.
        DOVirtual.Float(1, 0, fadeTime, UpdateFade).OnComplete(() => { ToggleFadeSphere(false); });
    }

    private void UpdateFade(float val)
    {
        fadeMaterial.SetFloat("_Fade", val);
    }

    private void ToggleFadeSphere(bool on)
    {
        _fadeSphere.gameObject.SetActive(on);
    }
}
