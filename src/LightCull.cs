/*
 * Fades a light out when the Kid is 20 units or more away and fades it back in when closer. The
 * distance is checked every 2 to 3 seconds and compared in squared form. A fade runs only when the
 * in-range state changes. A completed fade-out disables the light, and a fade-in enables it first.
 */
using UnityEngine;
using DG.Tweening;

public class LightCull : MonoBehaviour
{
    [HideInInspector]
    public Transform transform;
    Light _Light;
    Kid _Kid;
    float _cullingDist = 20f;
    float _sqrCullingDist;
    float _startIntensity;
    float _sqrDist;
    bool _withinRange = true;

    void Awake()
    {
        transform = GetComponent<Transform>();
        _Light = GetComponent<Light>();
        _Kid = Kid.instance;
        // Squared compare skips a square root: 20 becomes 400.
        _sqrCullingDist = _cullingDist * _cullingDist;
        _startIntensity = _Light.intensity;
    }

    void OnEnable()
    {
        float delay = Random.Range(2f, 3f);
        // A random interval per enable spreads the checks of many lights over different frames.
        InvokeRepeating("CheckDistanceToKid", 0f, delay);
    }

    void OnDisable()
    {
        // Resets to in range, so the first check after enabling fades the light out if the Kid is
        // far away.
        _withinRange = true;
    }

    void CheckDistanceToKid()
    {
        _sqrDist = (transform.position - _Kid.transform.position).sqrMagnitude;
        bool inRange = _sqrDist < _sqrCullingDist;
        if (inRange != _withinRange)
        {
            _withinRange = inRange;
            ToggleLight(inRange);
        }
    }

    void ToggleLight(bool inRange)
    {
        // Killing the running intensity tween stops a fade-out from later firing DisableLight
        // after a fade-in has started.
        _Light.DOKill();

        if (inRange)
        {
            // Enables the light before fading up, because a completed fade-out disabled it.
            _Light.enabled = true;
            _Light.DOIntensity(_startIntensity, 1).SetEase(Ease.Linear);
        }
        else
        {
            _Light.DOIntensity(0, 1).SetEase(Ease.Linear).OnComplete(DisableLight);
        }
    }

    void DisableLight()
    {
        _Light.enabled = false;
    }
}
