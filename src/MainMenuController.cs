/*
 * Runs the main menu as a loop of screen passes driven by one shared field, the target screen.
 * Each pass of MainMenuFlowRoutine slides the target screen in, waits in a matching Wait routine
 * until a selection or a back press, slides it out, and then starts a fresh pass. Wait routines
 * and outside callers steer the loop through SetTargetScreen, which also clears the back flag that
 * the controller's app button sets through OnBack. The SaveView and None targets load a game scene
 * and start no further pass, which ends the loop. Each waiting screen starts a delayed tooltip
 * coroutine, and the next pass stops it if it is still pending.
 */
using System.Collections;
using PrineVia;
using UnityEngine;
using DarkTonic.MasterAudio;

public class MainMenuController : MonoBehaviour
{
    /// <summary>
    /// SaveView and None end the menu loop by loading a scene instead of showing a panel; the other
    /// values each map to one panel.
    /// </summary>
    public enum MainMenuScreens
    {
        TitleScreen,
        Options,
        SaveSelect,
        KidSelect,
        SaveView,
        None,
        Language,
        Credits
    }

    /// <summary>
    /// Assigned in Awake with no duplicate check, so if more than one controller exists the last to
    /// wake is kept.
    /// </summary>
    public static MainMenuController instance = null;

    // Our screens
    TitleScreenUI _titleScreen = null;
    HandednessUI _handedness = null;
    SaveFileUI _saveFile = null;
    KidSelectUI _kidSelect = null;
    OptionsUI _options;
    LanguageUI _language;
    CreditsUI _credits;
    /// <summary>
    /// Read once at the start of each flow pass to pick the screen; the menu opens on TitleScreen.
    /// </summary>
    MainMenuScreens _targetScreen = MainMenuScreens.TitleScreen;
    /// <summary>
    /// Set by OnBack and cleared only by SetTargetScreen, so a press stays pending until the next
    /// target change.
    /// </summary>
    bool _backButtonPressed = false;
    /// <summary>
    /// Kept so the next pass can stop a tooltip coroutine that is still in its half-second delay.
    /// </summary>
    Coroutine _tooltipRoutine; 

    /// <summary>
    /// FindObjectOfType only finds active objects, so all seven panels must be active in the scene
    /// at load or the SetActive calls below throw; they are then hidden until the flow slides each
    /// in.
    /// </summary>
    void Awake()
    {
        instance = this;

        _titleScreen = FindObjectOfType<TitleScreenUI>();
        _handedness = FindObjectOfType<HandednessUI>();
        _saveFile = FindObjectOfType<SaveFileUI>();
        _kidSelect = FindObjectOfType<KidSelectUI>();
        _options = FindObjectOfType<OptionsUI>();
        _credits = FindObjectOfType<CreditsUI>();
        _language = FindObjectOfType<LanguageUI>();

        _titleScreen.gameObject.SetActive(false);
        _handedness.gameObject.SetActive(false);
        _saveFile.gameObject.SetActive(false);
        _kidSelect.gameObject.SetActive(false);
        _options.gameObject.SetActive(false);
        _language.gameObject.SetActive(false);
        _credits.gameObject.SetActive(false);

        // The flow starts here in Awake rather than Start, after every panel reference is filled.
        StartCoroutine(MainMenuFlowRoutine());
    }

    void OnEnable()
    {
        // Needs the controller singleton to exist before this component is enabled.
        TBDaydreamController.instance.OnAppButtonDown += OnBack;
    }

    void OnDisable()
    {
        // Unsubscribes so a disabled or destroyed menu does not keep receiving back presses.
        TBDaydreamController.instance.OnAppButtonDown -= OnBack;
    }

    /// <summary>
    /// Clearing the back flag here stops a press that has already been handled from also closing
    /// the next screen.
    /// </summary>
    public void SetTargetScreen(MainMenuScreens screen)
    {
        _targetScreen = screen;
        _backButtonPressed = false;
    }

    IEnumerator MainMenuFlowRoutine()
    {
        // Stops a delayed tooltip from the previous screen so it cannot show hints for the wrong
        // panel.
        if(_tooltipRoutine != null)
        {
            StopCoroutine(_tooltipRoutine);
        }
        switch (_targetScreen)
        {
            case MainMenuScreens.TitleScreen:
                yield return StartCoroutine(UITransitions.SlideInObject(_titleScreen.transform, UITransitions.SlideDirection.Down, 1.0f));
                yield return StartCoroutine(WaitForTitleScreenSelection());
                yield return StartCoroutine(UITransitions.SlideOutObject(_titleScreen.transform, UITransitions.SlideDirection.Down, 1.0f));
                // StartCoroutine runs the new pass up to its first yield before this one
                // continues, so the tooltip-off calls at the end of this pass run after the next
                // pass has begun.
                StartCoroutine(MainMenuFlowRoutine());
                break;
            case MainMenuScreens.Options:
                yield return StartCoroutine(UITransitions.SlideInObject(_options.transform, UITransitions.SlideDirection.Down, 1.0f));
                yield return StartCoroutine(WaitForOptionsSelection());
                yield return StartCoroutine(UITransitions.SlideOutObject(_options.transform, UITransitions.SlideDirection.Down, 1.0f));
                StartCoroutine(MainMenuFlowRoutine());
                break;
            case MainMenuScreens.SaveSelect:
                yield return StartCoroutine(UITransitions.SlideInObject(_saveFile.transform, UITransitions.SlideDirection.Down, 1.0f));
                yield return StartCoroutine(WaitForSaveFileSelection());
                Debug.Log("Save file selected!");
                yield return StartCoroutine(UITransitions.SlideOutObject(_saveFile.transform, UITransitions.SlideDirection.Down, 1.0f));
                StartCoroutine(MainMenuFlowRoutine());
                break;
            case MainMenuScreens.KidSelect:
                yield return StartCoroutine(UITransitions.SlideInObject(_kidSelect.transform, UITransitions.SlideDirection.Down, 1.0f));
                yield return StartCoroutine(WaitForKidSelection());
                yield return StartCoroutine(UITransitions.SlideOutObject(_kidSelect.transform, UITransitions.SlideDirection.Down, 1.0f));
                StartCoroutine(MainMenuFlowRoutine());
                break;
            case MainMenuScreens.SaveView:
                // Loads the world map and starts no new pass, so the menu loop ends here.
                TBManagers.instance.SceneManager.ChangeScene(SceneLookup.GetSceneFilename(SceneLookup.ImaginaryFriendScene.WorldMap), 1.5f, false);
                break;
            case MainMenuScreens.Language:
                yield return StartCoroutine(UITransitions.SlideInObject(_language.transform, UITransitions.SlideDirection.Down, 1.0f));
                yield return StartCoroutine(WaitForLanguageSelection());
                yield return StartCoroutine(UITransitions.SlideOutObject(_language.transform, UITransitions.SlideDirection.Down, 1.0f));
                StartCoroutine(MainMenuFlowRoutine());
                break;
            case MainMenuScreens.Credits:
                yield return StartCoroutine(UITransitions.SlideInObject(_credits.transform, UITransitions.SlideDirection.Down, 1.0f));
                yield return StartCoroutine(WaitForCreditsSelection());
                yield return StartCoroutine(UITransitions.SlideOutObject(_credits.transform, UITransitions.SlideDirection.Down, 1.0f));
                StartCoroutine(MainMenuFlowRoutine());
                break;
            case MainMenuScreens.None:
                // A lastLevelCompleted of None means no level is done yet, so the game begins at
                // Forest01 and a new-game event is sent; any other value resumes at the world map.
                if (SessionManager.instance.GetSessionData().lastLevelCompleted == SceneLookup.ImaginaryFriendScene.None)
                {
                    // The new-game analytics event is sent before the scene change and records
                    // device language, kid type and game language.
                    TBAnalytics.SendEvent("OnNewGameStarted", new System.Collections.Generic.Dictionary<string, object>() { { "DeviceLanguage", Application.systemLanguage.ToString() }, { "KidType", SessionManager.instance.GetKidType().ToString() }, { "GameLangauge", TBGameSettings.playerSettings.languageFull.ToString() } });
                    TBManagers.instance.SceneManager.ChangeScene(SceneLookup.GetSceneFilename(SceneLookup.ImaginaryFriendScene.Forest01), 1.5f, true);
                }
                else
                {
                    TBManagers.instance.SceneManager.ChangeScene(SceneLookup.GetSceneFilename(SceneLookup.ImaginaryFriendScene.WorldMap), 1.5f, false);
                }
                break;
        }

        // Hides both hints once a pass ends, so hints from the last screen do not stay up.
        DaydreamUIController.instance.ToggleTooltip(false, TBAVRInputType.ClickButton, string.Empty);
        DaydreamUIController.instance.ToggleTooltip(false, TBAVRInputType.AppButton, string.Empty);
    }

    void OnBack()
    {
        _backButtonPressed = true;
    }

    /// <summary>
    /// Shows kid select by activating it directly, without a slide, then loads Forest01 whether the
    /// wait ended by selection or by back press.
    /// </summary>
    IEnumerator CreateNewSaveFlow()
    {
        _kidSelect.gameObject.SetActive(true);
        yield return StartCoroutine(WaitForKidSelection());
        
        TBManagers.instance.SceneManager.ChangeScene(SceneLookup.GetSceneFilename(SceneLookup.ImaginaryFriendScene.Forest01), 1.5f, true);
    }

    /// <summary>
    /// Unlike the main flow, saves session data before loading Forest01, so the kid choice is
    /// stored before the scene changes.
    /// </summary>
    IEnumerator DemoFlowRoutine()
    {
        yield return StartCoroutine(UITransitions.SlideInObject(_kidSelect.transform, UITransitions.SlideDirection.Down, 1.0f));
        yield return StartCoroutine(WaitForKidSelection());
        yield return StartCoroutine(UITransitions.SlideOutObject(_kidSelect.transform, UITransitions.SlideDirection.Down, 1.0f));

        SessionManager.instance.SaveSessionData();


        TBManagers.instance.SceneManager.ChangeScene(SceneLookup.GetSceneFilename(SceneLookup.ImaginaryFriendScene.Forest01), 1.5f, false);

        yield return null;
    }

    /// <summary>
    /// Polls once per frame and hides the handedness panel itself once a choice is made.
    /// </summary>
    IEnumerator WaitForHandednessSelection()
    {
        if (_handedness == null)
            yield break;

        while (_handedness.SelectionWasMade() == false)
            yield return null;

        _handedness.gameObject.SetActive(false);
    }

    /// <summary>
    /// Leaves the target unchanged; unless a caller changes it through SetTargetScreen, the next
    /// pass shows the title screen again.
    /// </summary>
    IEnumerator WaitForTitleScreenSelection()
    {
        if (_titleScreen == null)
            yield break;

        _tooltipRoutine = StartCoroutine(ShowTooltips(true, false));
        while (_titleScreen.SelectionWasMade() == false)
            yield return null;
    }

    IEnumerator WaitForOptionsSelection()
    {
        if (_options == null)
            yield break;

        _tooltipRoutine = StartCoroutine(ShowTooltips(true, true));

        // A back press is checked before each frame yield, so it wins over a selection made in the
        // same frame only if the selection is not yet reported.
        while (_options.SelectionWasMade() == false)
        {
            if (_backButtonPressed)
            {
                SetTargetScreen(MainMenuScreens.TitleScreen);
                MasterAudio.PlaySound3DAtTransform("ui_button_back", transform);
                yield break;
            }

            yield return null;
        }

        // Credits takes priority over language if both report true; with neither, the target stays
        // Options and the next pass reopens this panel.
        if (_options.SelectedCredits())
        {
            SetTargetScreen(MainMenuScreens.Credits);
        }
        else if (_options.SelectedLanguage())
        {
            SetTargetScreen(MainMenuScreens.Language);
        }

        // The select sound plays only after a real selection, because the back path has already
        // exited.
        MasterAudio.PlaySound3DAtTransform("ui_button_select", transform);
    }

    IEnumerator WaitForLanguageSelection()
    {
        if (_language == null)
            yield break;

        _tooltipRoutine = StartCoroutine(ShowTooltips(true, true));

        // Only a back press ends this wait, so the condition below is always true once the loop
        // exits, and the flow returns to Options.
        while (_backButtonPressed == false)
        {
            yield return null;
        }

        if (_backButtonPressed)
        {
            SetTargetScreen(MainMenuScreens.Options);
            MasterAudio.PlaySound3DAtTransform("ui_button_back", transform);
            yield break;
        }
    }

    IEnumerator WaitForCreditsSelection()
    {
        if (_credits == null)
            yield break;

        // Credits has nothing to select, so only the back hint is shown: select false, back true.
        _tooltipRoutine = StartCoroutine(ShowTooltips(false, true));

        while (_backButtonPressed == false)
        {
            yield return null;
        }

        if (_backButtonPressed)
        {
            SetTargetScreen(MainMenuScreens.Options);
            MasterAudio.PlaySound3DAtTransform("ui_button_back", transform);
            yield break;
        }
    }

    IEnumerator WaitForSaveFileSelection()
    {
        if (_saveFile == null)
            yield break;

        _tooltipRoutine = StartCoroutine(ShowTooltips(true, true));
        // The target is left unchanged on a selection, so whatever chooses the save file must set
        // the next screen.
        while (_saveFile.SelectionWasMade() == false)
        {

            if (_backButtonPressed)
            {
                SetTargetScreen(MainMenuScreens.TitleScreen);
                MasterAudio.PlaySound3DAtTransform("ui_button_back", transform);
                yield break;
            }

            yield return null;
        }
    }

    IEnumerator WaitForKidSelection()
    {
        if (_kidSelect == null)
            yield break;

        _tooltipRoutine = StartCoroutine(ShowTooltips(true, true));
        while (_kidSelect.SelectionWasMade() == false)
        {
            if(_backButtonPressed)
            {
                // Back from kid select goes to save select, one step up, and not to the title
                // screen.
                SetTargetScreen(MainMenuScreens.SaveSelect);
                MasterAudio.PlaySound3DAtTransform("ui_button_back", transform);
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Waits half a second and then sets both hints; select drives the click-button hint and back
    /// drives the app-button hint, so (true, false) on the title screen shows only the select hint.
    /// </summary>
    IEnumerator ShowTooltips(bool select, bool back)
    {
        yield return new WaitForSeconds(0.5f);
        DaydreamUIController.instance.ToggleTooltip(select, TBAVRInputType.ClickButton, string.Empty);
        DaydreamUIController.instance.ToggleTooltip(back, TBAVRInputType.AppButton, string.Empty);
    }
}
