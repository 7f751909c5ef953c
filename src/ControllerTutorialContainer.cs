/*
 * Mounts a tutorial controller display in front of the follow camera and mirrors the handheld
 * controller every frame. The touchpad and app button overlay images fade in while held and fade
 * out on release, and the display's local rotation copies the controller's rotation. Start shows
 * the display at once, and the coroutine handle that ShowController keeps is what turning it off
 * stops.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using PrineVia;

public class ControllerTutorialContainer : MonoBehaviour
{
    public Transform                controllerModel;

    public Image                    touchpadSprite;
    public Image                    appButtonSprite;

    private Canvas                  _canvas;

    private bool                    _shouldUpdate;
    private Coroutine               _updateRoutine;

    private Transform               _positionAnchor;

    void Start()
    {
        _canvas = GetComponentInChildren<Canvas>();

        ShowController(true);
    }

    public void ShowController(bool on)
    {
        if (on)
        {
            // Parenting to the camera makes both the fixed offset below (0.8 down, 0.5 forward)
            // and the copied controller rotation relative to the view.
            transform.parent = ThirdPersonFollowCamera.instance.transform;
            transform.localPosition = new Vector3(0f, -0.8f, 0.5f);
            transform.localRotation = Quaternion.identity;
            _updateRoutine = StartCoroutine(UpdateController());
        }
        else
        {
            StopCoroutine(_updateRoutine);
        }
    }

    IEnumerator UpdateController()
    {
        _shouldUpdate = true;

        while (_shouldUpdate)
        {
            // Down and Up are one-frame edge events, so each press and each release starts one
            // fade instead of one every held frame. The true argument makes the 0.25 s fade ignore
            // Time.timeScale.
            if(TBDaydreamController.GetButtonDown(TBAVRInputType.Touchpad))
            {
                touchpadSprite.CrossFadeAlpha(1f, 0.25f, true);
            }
            else if(TBDaydreamController.GetButtonUp(TBAVRInputType.Touchpad))
            {
                touchpadSprite.CrossFadeAlpha(0f, 0.25f, true);
            }

            if(TBDaydreamController.GetButtonDown(TBAVRInputType.AppButton))
            {
                appButtonSprite.CrossFadeAlpha(1f, 0.25f, true);
            }
            else if(TBDaydreamController.GetButtonUp(TBAVRInputType.AppButton))
            {
                appButtonSprite.CrossFadeAlpha(0f, 0.25f, true);
            }

            transform.localRotation = TBDaydreamController.GetRotation();

            yield return null;
        }
    }
}
