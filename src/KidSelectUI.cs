using UnityEngine;
using System.Collections;

/// <summary>
/// Kid select screen for a new game: picking the boy or girl marks the session's slot in use with
/// that kid, saves it, and sends the menu on to start the game.
/// </summary>
public class KidSelectUI : MonoBehaviour
{
    public Transform boyButton;
    public Transform girlButton;

    private bool _selectionWasMade;
    private Coroutine _buttonSelectionRoutine;

    void OnEnable()
    {
        // A routine cut off by the screen closing leaves its handle behind, so it is cleared here.
        _selectionWasMade = false;
        _buttonSelectionRoutine = null;
    }

    public void OnBoySelected()
    {
        if (_buttonSelectionRoutine == null)
            _buttonSelectionRoutine = StartCoroutine(KidSelectedRoutine(KidType.Boy, boyButton));
    }

    public void OnGirlSelected()
    {
        if (_buttonSelectionRoutine == null)
            _buttonSelectionRoutine = StartCoroutine(KidSelectedRoutine(KidType.Girl, girlButton));
    }

    IEnumerator KidSelectedRoutine(KidType kid, Transform button)
    {
        SessionManager.instance.SetKidType(kid);
        SessionManager.instance.SaveSessionData();
        // None ends the menu flow: with no level completed it starts the new game.
        MainMenuController.instance.SetTargetScreen(MainMenuController.MainMenuScreens.None);

        yield return StartCoroutine(UITransitions.OnButtonSelected(button));

        _selectionWasMade = true;
        _buttonSelectionRoutine = null;
    }

    public bool SelectionWasMade()
    {
        return _selectionWasMade;
    }
}
