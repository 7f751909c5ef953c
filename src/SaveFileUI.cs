/*
 * Drives the save-slot screen. Start fills each slot button from the save manager, showing the kid
 * portrait and completion percentage for used slots and a localized new-game label for empty ones.
 * It then slides the buttons in one at a time and fades in the title, plus the delete button if
 * any slot holds data. Choosing a slot in delete mode clears it. Otherwise the choice starts a
 * session, sets the next menu screen and raises the flag that SelectionWasMade reports.
 * _buttonSelectionRoutine also serves as the busy marker that the delete and cancel handlers
 * check.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using I2.Loc;

public class SaveFileUI : MonoBehaviour
{
    /// <summary>
    /// Holds one slot's widgets, assigned in the inspector. The array index matches the save
    /// manager's slot number.
    /// </summary>
    [System.Serializable]
    public class SaveFileUISlot
    {
        public Button       button;
        public Text         gameCompletionText;
        public Image        characterImage;
    }

    [Header("Buttons")]
    public Button                       deleteButton;
    public Button                       cancelDeleteButton;
    public SaveFileUISlot[]             saveFileButtons;

    [Space(10)]
    [Header("Sprite References")]
    public Sprite                       girlSprite;
    public Sprite                       boySprite;

    public Text                         saveScreenTitle;
    public Text                         saveDeleteTitle;

    private bool                        _hasAnySaveData;
    private bool                        _saveFileSelected;
    private bool                        _started;

    /// <summary>
    /// Completion is (0.75 per completed scene + 0.25 per collected treasure) / 13, so a scene with
    /// both counts as one whole level.
    /// </summary>
    private int                         _playableLevelCount = 13;
    private float                       _levelWeight = 0.75f;
    private float                       _treasureWeight = 0.25f;

    private Coroutine                   _buttonSelectionRoutine;

    /// <summary>
    /// Start is a coroutine so that OnEnable can rerun the whole intro when the screen is shown
    /// again.
    /// </summary>
    IEnumerator Start()
    {
        saveDeleteTitle.gameObject.SetActive(false);
        saveScreenTitle.gameObject.SetActive(false);
        deleteButton.gameObject.SetActive(false);
        cancelDeleteButton.gameObject.SetActive(false);

        for (int i=0; i<saveFileButtons.Length; i++)
        {
            if(SaveManager.instance.GetSaveDataFromSlot(i).slotInUse)
            {
                saveFileButtons[i].characterImage.gameObject.SetActive(true);
                saveFileButtons[i].characterImage.sprite = GetKidSprite(SaveManager.instance.GetSaveDataFromSlot(i).kidType);
                saveFileButtons[i].gameCompletionText.text = ((int)(100f * GetCompletionPercentage(SaveManager.instance.GetSaveDataFromSlot(i)))).ToString() + "%";
                _hasAnySaveData = true;
            }
            else
            {
                saveFileButtons[i].characterImage.gameObject.SetActive(false);
                saveFileButtons[i].gameCompletionText.text = I2.Loc.ScriptLocalization.Get("MainMenu_NewGame");
            }

            // Every button is hidden here, then each slide-in below is awaited in turn, so the
            // buttons appear one at a time in array order.
            saveFileButtons[i].button.gameObject.SetActive(false);
        }

        for (int i=0; i<saveFileButtons.Length; i++)
        {
            _buttonSelectionRoutine = StartCoroutine(UITransitions.SlideInObject(saveFileButtons[i].button.transform, UITransitions.SlideDirection.Down, 1f));
            yield return _buttonSelectionRoutine;
        }

        if (_hasAnySaveData)
        {
            StartCoroutine(UITransitions.FadeInObject(deleteButton.transform));
        }

        _buttonSelectionRoutine = StartCoroutine(UITransitions.FadeInObject(saveScreenTitle.transform));
        yield return _buttonSelectionRoutine;

        _started = true;
        _buttonSelectionRoutine = null;
    }

    void OnEnable()
    {
        _saveFileSelected = false;
        // Unity runs Start on its own for the first enable. Later enables rerun it here, either
        // after the intro has finished or when deactivation stopped a routine that was still
        // marked busy.
        if (_started || _buttonSelectionRoutine != null)
        {
            StartCoroutine(Start());
        }
    }

    void ShowSaveFileMenu()
    {
        _saveFileSelected = false;
    }

    float GetCompletionPercentage(SaveData data)
    {
        // Calculate a completion percentage for the current save slot
        float percent = 0f;

        for (int i = 0; i < data.sceneSaveDataList.Count; i++)
        {
            if (data.sceneSaveDataList[i].isComplete)
            {
                percent += _levelWeight;
            }
            if (data.sceneSaveDataList[i].treasureCollected)
            {
                percent += _treasureWeight;
            }
        }

        // For example, 4 completed scenes, 2 of them with treasure, give (4*0.75 + 2*0.25)/13 =
        // 3.5/13 ≈ 0.269. Start shows this as 26% after truncating 100 times the value to an int.
        percent = percent / _playableLevelCount;

        return percent;
    }

    IEnumerator DeleteRoutine()
    {
        _buttonSelectionRoutine = StartCoroutine(UITransitions.OnButtonSelected(deleteButton.transform));
        yield return _buttonSelectionRoutine;

        // Used slots are made active and empty slots slide out one at a time, so only deletable
        // slots stay on screen.
        for (int i=0; i<saveFileButtons.Length; i++)
        {
            if(SaveManager.instance.GetSaveDataFromSlot(i).slotInUse)
            {
                saveFileButtons[i].button.gameObject.SetActive(true);
            }
            else
            {
                _buttonSelectionRoutine = StartCoroutine(UITransitions.SlideOutObject(saveFileButtons[i].button.transform, UITransitions.SlideDirection.Up, 1f));
                yield return _buttonSelectionRoutine;
            }
        }

        deleteButton.gameObject.SetActive(false);
        cancelDeleteButton.gameObject.SetActive(true);

        _buttonSelectionRoutine= StartCoroutine(UITransitions.FadeOutObject(saveScreenTitle.transform));
        yield return _buttonSelectionRoutine;

        _buttonSelectionRoutine = StartCoroutine(UITransitions.FadeInObject(saveDeleteTitle.transform));
        yield return _buttonSelectionRoutine;

        _buttonSelectionRoutine = null;
    }

    IEnumerator CancelDeleteRoutine()
    {
        // This fade-out is not awaited, so it overlaps the cancel button's selection animation.
        StartCoroutine(UITransitions.FadeOutObject(saveDeleteTitle.transform));

        _buttonSelectionRoutine = StartCoroutine(UITransitions.OnButtonSelected(cancelDeleteButton.transform));
        yield return _buttonSelectionRoutine;

        if (!_hasAnySaveData)
        {
            deleteButton.gameObject.SetActive(false);
        }
        else
        {
            deleteButton.gameObject.SetActive(true);
        }

        cancelDeleteButton.gameObject.SetActive(false);

        _buttonSelectionRoutine = StartCoroutine(UITransitions.FadeInObject(saveScreenTitle.transform));
        yield return _buttonSelectionRoutine;

        for (int i=0; i<saveFileButtons.Length; i++)
        {
            // Only buttons that delete mode hid, which are the empty slots, slide back in; visible
            // buttons are left as they are.
            if(!saveFileButtons[i].button.gameObject.activeSelf)
            {
                _buttonSelectionRoutine = StartCoroutine(UITransitions.SlideInObject(saveFileButtons[i].button.transform, UITransitions.SlideDirection.Down, 1f));
                yield return _buttonSelectionRoutine;
            }
        }

        _buttonSelectionRoutine = null;
    }

    IEnumerator SlotSelectedRoutine(int slot)
    {
        // An active cancel button means delete mode is on, so this click clears the slot instead
        // of loading it.
        if (cancelDeleteButton.gameObject.activeSelf)
        {
            SaveManager.instance.ClearSaveDataFromSlot(slot);
            // _hasAnySaveData is recomputed over every slot after the clear, so the delete button
            // returns on cancel only if a used slot remains.
            _hasAnySaveData = false;

            for (int i = 0; i < saveFileButtons.Length; i++)
            {
                if (SaveManager.instance.GetSaveDataFromSlot(i).slotInUse)
                {
                    saveFileButtons[i].characterImage.sprite = GetKidSprite(SaveManager.instance.GetSaveDataFromSlot(i).kidType);
                    saveFileButtons[i].gameCompletionText.text = ((int)(100f * GetCompletionPercentage(SaveManager.instance.GetSaveDataFromSlot(i)))).ToString() + "%";
                    _hasAnySaveData = true;
                }
                else
                {
                    saveFileButtons[i].characterImage.gameObject.SetActive(false);
                    saveFileButtons[i].gameCompletionText.text = I2.Loc.ScriptLocalization.Get("MainMenu_NewGame");
                }
            }

            // Delete mode is left through the public handler, which does nothing if
            // _buttonSelectionRoutine is still set at this point.
            OnCancelDeleteButtonSelected();
        }
        else
        {
            SessionManager.instance.InitializeFromSlot(slot);

            // A session with no completed level goes to kid selection first; any other session
            // goes to the save overview.
            if(SessionManager.instance.GetSessionData().lastLevelCompleted == SceneLookup.ImaginaryFriendScene.None)
            {
                MainMenuController.instance.SetTargetScreen(MainMenuController.MainMenuScreens.KidSelect);
            }
            else
            {
                MainMenuController.instance.SetTargetScreen(MainMenuController.MainMenuScreens.SaveView);
            }

            if(deleteButton.gameObject.activeSelf)
            {
                StartCoroutine(UITransitions.FadeOutObject(deleteButton.transform));
            }

            _buttonSelectionRoutine = StartCoroutine(UITransitions.OnButtonSelected(saveFileButtons[slot].button.transform));
            yield return _buttonSelectionRoutine;

            Button selectedButton = saveFileButtons[slot].button;

            for (int i = 0; i < saveFileButtons.Length; i++)
            {
                if (i != slot)
                {
                    _buttonSelectionRoutine = StartCoroutine(UITransitions.SlideOutObject(saveFileButtons[i].button.transform, UITransitions.SlideDirection.Up, 1f));
                    yield return _buttonSelectionRoutine;
                }
            }
            
            // _saveFileSelected turns true only after the other buttons have slid out and another
            // half second has passed.
            yield return new WaitForSeconds(0.5f);
            _saveFileSelected = true;
            _buttonSelectionRoutine = null;
        }
    }

    public void OnSlotSelected(int slot)
    {
        StartCoroutine(SlotSelectedRoutine(slot));
    }

    Sprite GetKidSprite(KidType type)
    {
        switch (type)
        {
            case KidType.Boy:   return boySprite;
            case KidType.Girl:  return girlSprite;
        }

        Debug.LogWarning("Invalid KidType specified!");
        return boySprite;
    }

    public bool SelectionWasMade()
    {
        return _saveFileSelected;
    }

    public void OnDeleteButtonSelected()
    {
        // Ignored while any slide, fade or selection animation is marked as running.
        if(_buttonSelectionRoutine == null)
        {
            StartCoroutine(DeleteRoutine());
        }
    }

    public void OnCancelDeleteButtonSelected()
    {
        if(_buttonSelectionRoutine == null)
        {
            StartCoroutine(CancelDeleteRoutine());
        }
    }
}
