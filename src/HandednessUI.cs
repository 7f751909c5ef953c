/*
 * Records the player's handedness from one of two buttons: the choice goes to the session at once,
 * the button transition plays, and only after it ends does SelectionWasMade report true to whoever
 * polls it.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Handedness screen: left and right buttons store the choice on the session.
/// </summary>
public class HandednessUI : MonoBehaviour
{
    public Transform leftHandButton;
    public Transform rightHandButton;

    private bool _selectionWasMade;
    private Coroutine _buttonSelectionRoutine;

    void OnEnable()
    {
        // Disabling the object stops its coroutines, so a routine cut short would leave a stale
        // handle that blocks every later press; clearing both here starts each showing fresh.
        _selectionWasMade = false;
        _buttonSelectionRoutine = null;
    }

    public void OnLeftHandSelected()
    {
        // A press while a selection is still playing is ignored, so only one choice runs at a
        // time.
        if (_buttonSelectionRoutine == null)
            _buttonSelectionRoutine = StartCoroutine(HandSelectedRoutine(false, leftHandButton));
    }

    public void OnRightHandSelected()
    {
        if (_buttonSelectionRoutine == null)
            _buttonSelectionRoutine = StartCoroutine(HandSelectedRoutine(true, rightHandButton));
    }

    IEnumerator HandSelectedRoutine(bool rightHanded, Transform button)
    {
        SessionManager.instance.SetHandedness(rightHanded);

        yield return StartCoroutine(UITransitions.OnButtonSelected(button));

        _selectionWasMade = true;
        _buttonSelectionRoutine = null;
    }

    public bool SelectionWasMade()
    {
        return _selectionWasMade;
    }
}
