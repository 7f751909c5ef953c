/*
 * Shows a floating info panel for whichever level button the pointer is over. Buttons call
 * SetTarget and RemoveTarget through the static instance, and these start ShowInfoRoutine and
 * HideInfoRoutine. The two routines take turns through _isAnimating: each waits while it is set,
 * sets it while animating and clears it at the end. Showing scales the whole panel and then opens
 * its two small boxes in Y; hiding reverses that order. Update keeps the panel facing along the
 * camera-to-cursor direction and placed above the highlighted button.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PrineVia;
using DarkTonic.MasterAudio;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class WorldMapLevelInfo : MonoBehaviour
{
    public static WorldMapLevelInfo instance;

    public Text levelName;
    public Text levelNumber;
    public Image treasureCheck;

    public Image treasureBox;
    public Image levelNumberBox;
    public Image mapNodeHighlight;
    public Image scribbleBorder;

    private WorldMapLevelButton _activeButton;
    private Transform _highlightedButton;
    private Vector3 _highlighterRotation = Vector3.zero;

    private Vector3 _homeAngle;

    private Tween _hideSmallBoxes;
    private Tween _hideBigBoxes;
    /// <summary>
    /// Lock shared by both routines. A later animation setting it also ends the show routine's idle
    /// scribble loop.
    /// </summary>
    private bool _isAnimating;

    private Coroutine _showRoutine;
    private Coroutine _hideRoutine;

    private WaitForSeconds _scribbleWait = new WaitForSeconds(.2f);

    void Awake()
    {
        instance = this;
        // Zero duration closes the panel immediately at start.
        StartCoroutine(HideInfoRoutine(0));
    }

    public void SetTarget(WorldMapLevelButton button)
    {
        _activeButton = button;
        _showRoutine = StartCoroutine(ShowInfoRoutine());
    }

    public void RemoveTarget(WorldMapLevelButton button)
    {
        // A show in progress is cancelled so the hide can run. If a hide is running, a show
        // still waiting for it is cancelled and nothing more needs doing.
        if(_isAnimating)
        {
            if(_showRoutine != null)
            {
                StopCoroutine(_showRoutine);
                _showRoutine = null;
                if(_hideRoutine != null)
                    return;
                _isAnimating = false;
            }
            else
            {
                return;
            }
        }

        _hideRoutine = StartCoroutine(HideInfoRoutine());
    }

    IEnumerator ShowInfoRoutine()
    {
        while (_isAnimating)
            yield return null;

        DaydreamUIController.instance.ToggleTooltip(true, TBAVRInputType.ClickButton, string.Empty);

        _highlightedButton = _activeButton.transform;

        _isAnimating = true;

        mapNodeHighlight.transform.position = _activeButton.transform.position;

        levelName.text = ScriptLocalization.Get(_activeButton.GetSceneDisplayName());
        levelNumber.text = _activeButton.GetID();

        _hideBigBoxes = transform.DOScale(1f, .25f);
        treasureCheck.enabled = _activeButton.HasUnlockedTreasure();

        mapNodeHighlight.DOFade(1, .25f);
        // The interval follows the fixed time step: at 0.02 s it re-rolls every 0.2 s, until
        // HideInfoRoutine cancels it.
        InvokeRepeating("RotateHighlighter", 0, Time.fixedDeltaTime * 10f);

        yield return _hideBigBoxes.WaitForCompletion();

        _hideSmallBoxes = treasureBox.rectTransform.DOScaleY(1f, .25f);
        MasterAudio.PlaySound3DAtTransform("ui_map_hover_ping", treasureBox.transform);

        levelNumberBox.rectTransform.DOScaleY(1f, .25f);

        yield return _hideSmallBoxes.WaitForCompletion();
        // _showRoutine is cleared before the idle loop so RemoveTarget treats the show as finished
        // and starts the hide.
        _showRoutine = null;
        _isAnimating = false;

        while (!_isAnimating)
        {
            // Mirrors the border in x, then in y, every 0.2 s so it jitters like a scribble.
            Vector3 scribbleScale = scribbleBorder.transform.localScale;
            scribbleScale.x *= -1;
            scribbleBorder.transform.localScale = scribbleScale;

            yield return _scribbleWait;

            scribbleScale.y *= -1;
            scribbleBorder.transform.localScale = scribbleScale;

            yield return _scribbleWait;
        }
    }

    IEnumerator HideInfoRoutine(float duration = .25f)
    {
        while(_isAnimating)
            yield return null;

        _isAnimating = true;

        if(DaydreamUIController.instance != null)
            DaydreamUIController.instance.ToggleTooltip(false, TBAVRInputType.ClickButton, string.Empty);

        // Each of the two phases takes half the duration, 0.125 s at the default; the highlight
        // fade is always 0.25 s.
        _hideSmallBoxes = treasureBox.rectTransform.DOScaleY(0f, duration / 2);
        levelNumberBox.rectTransform.DOScaleY(0f, duration / 2);
        mapNodeHighlight.DOFade(0f, .25f);

        yield return _hideSmallBoxes.WaitForCompletion();

        _hideBigBoxes = transform.DOScale(0f, duration / 2);

        yield return _hideBigBoxes.WaitForCompletion();

        CancelInvoke("RotateHighlighter");

        _hideRoutine = null;
        _isAnimating = false;
    }

    void Update()
    {
        // Points the panel's forward from the camera rig centre toward the first cursor.
        transform.rotation = Quaternion.LookRotation(TBUGUIInput.instance.cursors[0].position - TBCameraRig.instance.GetTBCenter().position);

        if(_highlightedButton != null)
        {
            // Sits 0.1 above the button. _highlightedButton isn't cleared on hide, so the panel
            // keeps following the last button.
            transform.position = _highlightedButton.transform.position + new Vector3(0, .1f, 0);
            mapNodeHighlight.transform.position = _highlightedButton.transform.position;
        }
    }

    private void RotateHighlighter()
    {
        // The integer overload gives a whole angle from 0 to 359.
        _highlighterRotation.z = Random.Range(0, 360);
        mapNodeHighlight.transform.localEulerAngles = _highlighterRotation;
    }
}
