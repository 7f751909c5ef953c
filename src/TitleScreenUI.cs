/*
 * Runs the title screen. Awake removes the demo tag and fills in the version and footer text. The
 * play and options handlers each run a button-selected animation, set the main menu controller's
 * next screen, and then raise the flag that a caller polls through SelectionWasMade. Both routines
 * clear _canSelect at their start, and only OnEnable sets it again together with resetting the
 * flag, so one choice is accepted per showing.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TitleScreenUI : MonoBehaviour
{
	public Transform                    playButton;
	public Transform                    optionsButton;
    public Text                         demoTag;
    public Text                         versionTag;
    public Text                         debugTag;

    private bool                        _selectionWasMade;
    private Coroutine                   _buttonSelectionRoutine;

    private bool                        _canSelect;

    void OnEnable()
    {
        _canSelect = true;
        _selectionWasMade = false;
    }

    void Awake()
    {
        Destroy(demoTag.gameObject);
        versionTag.text = "v" + Application.version;
        debugTag.text = "© 2017 Fabrikam Games, Inc.";
    }

    IEnumerator PlaySelectedRoutine()
    {
        _canSelect = false;

        // The play routine sets the target screen only after its animation ends, while the options
        // routine sets it before waiting.
        _buttonSelectionRoutine = StartCoroutine(UITransitions.OnButtonSelected(playButton));
        yield return _buttonSelectionRoutine;

        MainMenuController.instance.SetTargetScreen(MainMenuController.MainMenuScreens.SaveSelect);
        _selectionWasMade = true;

        _buttonSelectionRoutine = null;
    }

    IEnumerator OptionsSelectedRoutine()
    {
        _canSelect = false;

        _buttonSelectionRoutine = StartCoroutine(UITransitions.OnButtonSelected(optionsButton));
        MainMenuController.instance.SetTargetScreen(MainMenuController.MainMenuScreens.Options);
        yield return _buttonSelectionRoutine;

        _selectionWasMade = true;

        _buttonSelectionRoutine = null;
    }

    IEnumerator ShowTitleScreenRoutine()
    {
        // Only the options slide is awaited; the play slide runs alongside it with the same
        // duration argument.
        StartCoroutine(UITransitions.SlideInObject(playButton, UITransitions.SlideDirection.Up, 1f));

        if(optionsButton != null)
        {
            _buttonSelectionRoutine = StartCoroutine(UITransitions.SlideInObject(optionsButton, UITransitions.SlideDirection.Up, 1f));
        }

        yield return _buttonSelectionRoutine;

        _buttonSelectionRoutine = null;
    }

    IEnumerator HideTitleScreenRoutine()
    {
        StartCoroutine(UITransitions.SlideOutObject(playButton, UITransitions.SlideDirection.Down, 1f));

        if(optionsButton != null)
        {
            _buttonSelectionRoutine = StartCoroutine(UITransitions.SlideOutObject(optionsButton, UITransitions.SlideDirection.Down, 1f));
        }

        yield return _buttonSelectionRoutine;

        _buttonSelectionRoutine = null;
    }

    public bool SelectionWasMade()
    {
        return _selectionWasMade;
    }

    public void OnPlayButtonSelected()
    {
        if (!_canSelect)
            return;

        // A null routine field means no selection or slide animation is running, which is a second
        // guard besides _canSelect.
        if (_buttonSelectionRoutine == null)
		{
			StartCoroutine (PlaySelectedRoutine ());
		}
	}

	public void OnOptionsButtonSelected()
	{
        if (!_canSelect)
            return;

        if (_buttonSelectionRoutine == null)
		{
			StartCoroutine (OptionsSelectedRoutine ());
		}
	}
}
