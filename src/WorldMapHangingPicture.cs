/*
 * Makes a hanging picture turn toward the pointer while it is hovered and swing back when the
 * pointer leaves. Awake records the resting angles and wires pointer events. On enter, tweens on
 * the target are killed and a coroutine eases its rotation each frame toward the first UI cursor.
 * On exit that coroutine stops and an elastic tween returns to the recorded angles, then calls
 * StartIdleRotation.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PrineVia;
using UnityEngine.EventSystems;
using UnityEngine;

public class WorldMapHangingPicture : MonoBehaviour
{
    public Transform targetTransform;

    private Coroutine _followPointerRoutine;
    private Quaternion _startRotation;
    private Quaternion _targetRotation;
    /// <summary>
    /// Captured once in Awake; every exit tween returns here.
    /// </summary>
    private Vector3 _startRotationEuler;

    // Use this for initialization
    void Awake()
    {
        _startRotationEuler = targetTransform.eulerAngles;
        _startRotation = targetTransform.rotation;

        EventTrigger trigger = gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry pointerEnter = new EventTrigger.Entry();
        pointerEnter.eventID = EventTriggerType.PointerEnter;
        pointerEnter.callback.AddListener((eventData) => { OnPointerEnter(); });
        trigger.triggers.Add(pointerEnter);

        EventTrigger.Entry pointerExit = new EventTrigger.Entry();
        pointerExit.eventID = EventTriggerType.PointerExit;
        pointerExit.callback.AddListener((eventData) => { OnPointerExit(); });
        trigger.triggers.Add(pointerExit);

        StartIdleRotation();
    }

    void OnPointerEnter()
    {
        // Killing the return tween keeps it from pulling against the follow coroutine.
        DOTween.Kill(targetTransform);
        _followPointerRoutine = StartCoroutine(FollowPointer());
    }

    void OnPointerExit()
    {
        DOTween.Kill(targetTransform);

        if(_followPointerRoutine != null)
            StopCoroutine(_followPointerRoutine);

        // The 7 s OutElastic ease makes the picture overshoot and sway before it settles.
        targetTransform.DORotate(_startRotationEuler, 7f, RotateMode.Fast).SetEase(Ease.OutElastic).OnComplete(StartIdleRotation);
    }

    private void StartIdleRotation()
    {
        Vector3 newRotation = _startRotationEuler;
        newRotation.x = _startRotationEuler.x - 4;
    }

    /// <summary>
    /// Aims at a point one unit along the cursor's forward from its position, not at the cursor
    /// itself. Easing by deltaTime × 1.5 per frame gives a slow swing. It loops until OnPointerExit
    /// stops it.
    /// </summary>
    IEnumerator FollowPointer()
    {
        while(true)
        {
            _targetRotation = Quaternion.LookRotation(TBUGUIInput.instance.cursors[0].transform.position + TBUGUIInput.instance.cursors[0].transform.forward -
                                                        targetTransform.position);
            targetTransform.rotation = Quaternion.Lerp(targetTransform.rotation, _targetRotation, Time.deltaTime * 1.5f);
            yield return null;
        }
    }
}
