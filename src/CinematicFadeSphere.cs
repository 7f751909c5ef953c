/*
 * Drives a camera-attached fade sphere. Awake parents it to the camera rig, caches the shader
 * property ids and the shared material, sets a starting fade and then hides the object. Callers
 * reach it through the static instance and write fade and colour straight to the material. It can
 * also ramp up a child particle system around the viewer and fade out a spinning circle image on a
 * child canvas.
 */
using UnityEngine;
using DG.Tweening;
using DarkTonic.MasterAudio;
using PrineVia;
using UnityEngine.UI;

public class CinematicFadeSphere : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake before the object deactivates itself, so the sphere stays reachable while
    /// it is hidden.
    /// </summary>
    public static CinematicFadeSphere instance;

    public Image circleImage;
    private Material material;

    private Canvas _canvas;

    private ParticleSystem _particleSystem;
    private ParticleSystem.ShapeModule _shapeModule;
    private float _emissionRate;

    private int _shaderFadeInt;
    private int _shaderColorInt;

    private float maxEmissionRadius = 5f;

    void Awake() {

        _shaderFadeInt = Shader.PropertyToID("_Fade");
        _shaderColorInt = Shader.PropertyToID("_Color");

        instance = this;
        transform.MakeZeroedChildOf(TBCameraRig.instance.transform);
        // Edits go to sharedMaterial, so SetFade and SetColor change every renderer that uses this
        // material, not only this sphere.
        material = GetComponent<Renderer>().sharedMaterial;
        SetFade(0.58f);

        _canvas = GetComponentInChildren<Canvas>();
        _particleSystem = GetComponentInChildren<ParticleSystem>();

        if (_particleSystem != null) {
            _shapeModule = GetComponentInChildren<ParticleSystem>().shape;
            _shapeModule.radius = 0.01f;
            _particleSystem.gameObject.SetActive(false);
        }

        gameObject.SetActive(false);

    }

    void OnEnable() {
        if(circleImage.gameObject.activeInHierarchy) {
            // Each loop adds another 180 degrees over 5 seconds, so Incremental looping keeps the
            // circle spinning at a steady 36 degrees per second.
            circleImage.transform.DOLocalRotate(new Vector3(0f, 0f, 180f), 5f, RotateMode.Fast)
                .SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
        }
    }

    void OnDisable() {
        // Killing by the transform target stops the endless spin, so the next OnEnable starts one
        // fresh tween.
        DOTween.Kill(circleImage.transform, false);
    }

    public void SetColor(Color color) {
        material.SetColor(_shaderColorInt, color);
    }

    public void SetFade(float fade) {

        material.SetFloat(_shaderFadeInt, fade);

    }

    public void SetParticles(float radius, float zPosition) {

        // Radii below 0.5 are ignored together with the position, so SetParticles(0.3f, 2f)
        // changes nothing.
        if (radius >= 0.5f) {
            _shapeModule.radius = radius;
            _particleSystem.transform.localPosition = new Vector3(0, 0, zPosition);
        }

    }


    private void SetEmissionRate() {

        _particleSystem.SetEmissionRate(_emissionRate);

    }

    public void ToggleParticles(bool on) {

        // Only the first call that turns emission on resets the emitter and ramps emission from 0
        // to 100 over 2 seconds; other calls just toggle emission.
        if (on && !_particleSystem.gameObject.activeSelf) {
            _particleSystem.transform.localScale = Vector3.one;
            _particleSystem.transform.localPosition = new Vector3(0f, 0f, 0.8f);
            _shapeModule.radius = 1f;
            _particleSystem.gameObject.SetActive(true);

            DOTween.To(() => _emissionRate, x => _emissionRate = x, 100, 2).SetEase(Ease.InQuad).OnUpdate(SetEmissionRate);
        }

        _particleSystem.EnableEmission(on);
    }

    public void FadeCanvas() {
        if(!circleImage.gameObject.activeInHierarchy) return;
        circleImage.DOFade(0f, 2f);
        // The 2-second delay matches the fade length, so the whole canvas is hidden just as the
        // image reaches full transparency.
        Invoke("DisableCanvas", 2f);
    }

    public void DisableCanvas() {
        _canvas.gameObject.SetActive(false);
    }
}
