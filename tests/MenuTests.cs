/*
 * Drives the title screen, save slots and options menus by console commands and checks both what
 * the screens show and what the game writes to disk. Start creates a Play, lets an optional
 * earlier run write files first, fixes the language to English and loads the first scene. Select
 * and Back then run commands and let seconds pass so each transition has finished before the
 * asserts. SavedGame writes slot files before the load, and SaveFile reads them back as raw JSON
 * from the play's data folder. CaptureLog collects log messages for the analytics and error
 * checks, and two tests build SaveManager or SessionManager directly without any menu.
 */
using System.Collections.Generic;
using System.IO;
using DarkTonic.MasterAudio;
using PrineVia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using Scene = SceneLookup.ImaginaryFriendScene;

/// <summary>The main menu, the save slots and the options, from the start.</summary>
public class MenuTests
{
    /// <summary>Starts the game as the host does and lets the title screen slide in.</summary>
    static Play Start(System.Action earlierRun = null)
    {
        Play play = new Play();
        // earlierRun runs after the Play exists but before the first scene loads, so any save
        // files it writes are already in place when the game starts.
        if (earlierRun != null) earlierRun();
        // English is fixed so that text checks such as "New Game" hold whatever language the
        // machine uses.
        Engine.SystemLanguage = SystemLanguage.English;
        play.Load(Scenes.FirstScene);
        play.Seconds(3f);
        return play;
    }

    static void Select(Play play, string button, float wait)
    {
        Commands.Run("select " + button);
        // Each caller passes its own wait, because screens take different times to come in.
        play.Seconds(wait);
    }

    static void Back(Play play)
    {
        Commands.Run("back");
        play.Seconds(3f);
    }

    /// <summary>Writes a used save to a slot's file before the game starts, as an earlier run left it.</summary>
    static void SavedGame(int slot, int complete, int treasures, Scene last)
    {
        // Marks the first `complete` entries complete and the first `treasures` entries as having
        // their treasure, in list order. For example, complete 4 sets indexes 0 to 3. A count
        // larger than the list makes the indexer throw.
        SaveData data = new SaveData { slotInUse = true, kidType = KidType.Boy, lastLevelCompleted = last };
        data.sceneSaveDataList = SceneLookup.NewSceneSaveDataList();
        for (int i = 0; i < complete; i++) data.sceneSaveDataList[i].isComplete = true;
        for (int i = 0; i < treasures; i++) data.sceneSaveDataList[i].treasureCollected = true;
        // The slot number goes straight into the file name: slot 1 is baseFilename + "1.json".
        TBData.SerializeObjectToFile(data, SaveManager.baseFilename + slot + ".json");
    }

    static SaveData SaveFile(Play play, int slot)
    {
        // Reads the file from disk instead of asking SaveManager, so the asserts check what
        // actually reached the file.
        return JsonUtility.FromJson<SaveData>(File.ReadAllText(play.DataFile(SaveManager.baseFilename + slot + ".json")));
    }

    static string SlotText(int slot)
    {
        // The slot number is used directly as the index into saveFileButtons.
        return Object.FindObjectOfType<SaveFileUI>().saveFileButtons[slot].gameCompletionText.text;
    }

    static bool Shown<T>() where T : MonoBehaviour
    {
        // FindObjectOfType skips inactive objects, so "shown" means an active instance exists.
        return Object.FindObjectOfType<T>() != null;
    }

    static List<string> CaptureLog()
    {
        List<string> lines = new List<string>();
        // The handler is never removed, so the list keeps growing for the rest of the run. Capture
        // just before the step whose log lines matter.
        Application.logMessageReceived += (message, stack, type) => lines.Add(message);
        return lines;
    }

    [Fact]
    public void NewGameMarksTheSlotWithTheKidAndStartsForest01()
    {
        using Play play = Start();
        Select(play, "Play", 5f);
        // All three slots are empty, so each one reads "New Game".
        Assert.Equal(new[] { "New Game", "New Game", "New Game" }, new[] { SlotText(0), SlotText(1), SlotText(2) });
        Select(play, "Slot0", 4.5f);
        Assert.True(Shown<KidSelectUI>());
        // Captured right before the kid is chosen, so the analytics line found below comes from
        // this choice.
        List<string> log = CaptureLog();
        Select(play, "Girl", 4f);

        SaveData saved = SaveFile(play, 0);
        Assert.True(saved.slotInUse);
        Assert.Equal(KidType.Girl, saved.kidType);
        Assert.Contains(log, l => l.StartsWith("Analytics event: OnNewGameStarted") && l.Contains("KidType=Girl"));
        Assert.Equal("Forest01", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void BackRightAfterChoosingTheKidShowsTheSlotWithItsPicture()
    {
        using Play play = Start();
        Select(play, "Play", 5f);
        Select(play, "Slot0", 5.5f);
        // The choice is sent with no wait and Back follows at once; the extra four seconds let the
        // save screen come back.
        Commands.Run("select Girl");
        Back(play);
        play.Seconds(4f);
        SaveFileUI ui = Object.FindObjectOfType<SaveFileUI>();
        // The slot is now in use with nothing complete, so it reads 0% rather than New Game.
        Assert.Equal("0%", SlotText(0));
        Assert.True(ui.saveFileButtons[0].characterImage.gameObject.activeInHierarchy);
        Assert.Same(ui.girlSprite, ui.saveFileButtons[0].characterImage.sprite);
    }

    [Fact]
    public void AButtonLeftSelectedByTheClickStaysVisible()
    {
        using Play play = Start();
        Button options = GameObject.Find("Options").GetComponent<Button>();
        PointerEventData pointer = new PointerEventData(EventSystem.current);
        // A pointer down and up sent straight to the button, as a click would.
        ExecuteEvents.Execute(options.gameObject, pointer, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(options.gameObject, pointer, ExecuteEvents.pointerUpHandler);
        play.Seconds(0.5f);
        Assert.Same(options.gameObject, EventSystem.current.currentSelectedGameObject);
        // An alpha above 0.5 means the selected button's graphic has not faded out.
        Assert.True(options.targetGraphic.canvasRenderer.GetColor().a > 0.5f);
    }

    [Fact]
    public void ContinueShowsTheCompletionAndOpensTheWorldMap()
    {
        using Play play = Start(() => SavedGame(1, 4, 2, Scene.Forest04));
        Select(play, "Play", 5f);
        // 4 levels at 0.75 and 2 treasures at 0.25 over 13 levels: 26.9%, truncated.
        Assert.Equal("26%", SlotText(1));

        // A slot that is in use goes to the world map rather than the kid choice, and the session
        // carries the saved last level.
        Select(play, "Slot1", 6f);
        Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);
        Assert.Equal(Scene.Forest04, SessionManager.instance.GetSessionData().lastLevelCompleted);
    }

    [Fact]
    public void DeleteClearsTheChosenSlotAndCancelLeavesDeleteMode()
    {
        using Play play = Start(() => { SavedGame(0, 1, 0, Scene.Forest01); SavedGame(2, 3, 1, Scene.Forest03); });
        Select(play, "Play", 5f);
        Select(play, "Delete", 4f);
        // In delete mode the empty slot's button is hidden.
        Assert.False(Object.FindObjectOfType<SaveFileUI>().saveFileButtons[1].button.gameObject.activeSelf);

        // Picking slot 2 in delete mode clears it. Slot 0's file must stay untouched.
        Select(play, "Slot2", 4f);
        SaveData cleared = SaveFile(play, 2);
        Assert.False(cleared.slotInUse);
        Assert.False(cleared.sceneSaveDataList[0].isComplete);
        Assert.Equal("New Game", SlotText(2));
        Assert.True(SaveFile(play, 0).slotInUse);

        SaveFileUI ui = Object.FindObjectOfType<SaveFileUI>();
        // After one deletion the delete button and the empty slot are back, so delete mode has
        // ended on its own.
        Assert.True(ui.deleteButton.gameObject.activeSelf);
        Assert.True(ui.saveFileButtons[1].button.gameObject.activeSelf);
        Select(play, "Delete", 4f);
        // This time delete mode is left with Cancel instead of by deleting a slot.
        Select(play, "Cancel", 4f);
        Assert.False(ui.cancelDeleteButton.gameObject.activeSelf);
        Assert.True(ui.saveScreenTitle.gameObject.activeSelf);
        Assert.True(ui.saveFileButtons[1].button.gameObject.activeSelf);
        Assert.True(SaveFile(play, 0).slotInUse);
    }

    [Fact]
    public void SlidersSetTheVolumesThatSettingsHoldAfterLeaving()
    {
        using Play play = Start();
        Select(play, "Options", 3f);
        OptionsUI options = Object.FindObjectOfType<OptionsUI>();
        // Setting a Slider's value raises onValueChanged at once, so the volumes can be checked
        // with no frames passing.
        options.sfxSlider.value = 0.3f;
        options.musicSlider.value = 0.6f;
        Assert.Equal(0.3f, MasterAudio.MasterVolumeLevel);
        Assert.Equal(0.6f, MasterAudio.PlaylistMasterVolume);

        Back(play);
        // settings.json is checked after leaving the options screen.
        TBPlayerSettings saved = JsonUtility.FromJson<TBPlayerSettings>(File.ReadAllText(play.DataFile("settings.json")));
        Assert.Equal(new[] { 0.3f, 0.6f }, new[] { saved.sfxVolume, saved.musicVolume });
        Assert.True(Shown<TitleScreenUI>());

        // The next launch plays at the saved volumes, and the options screen shows them.
        Engine.Reset();
        play.Load(Scenes.FirstScene);
        play.Seconds(3f);
        Select(play, "Options", 3f);
        Assert.Equal(new[] { 0.3f, 0.6f }, new[] { MasterAudio.MasterVolumeLevel, Object.FindObjectOfType<OptionsUI>().musicSlider.value });
    }

    [Fact]
    public void SpanishSwitchesTheTermsAndCreditsReturnToOptions()
    {
        using Play play = Start();
        Select(play, "Options", 3f);
        Select(play, "Language", 3f);
        Select(play, "Spanish", 0.5f);
        // Checked after only half a second, so the prefix is written when the language is picked.
        Assert.Equal("es_", JsonUtility.FromJson<TBPlayerSettings>(File.ReadAllText(play.DataFile("settings.json"))).languagePrefix);

        Back(play);
        Select(play, "Credits", 3f);
        Assert.True(Shown<CreditsUI>());
        Back(play);
        Assert.True(Shown<OptionsUI>());
        Back(play);
        Select(play, "Play", 5f);
        // The slot text is read in Spanish after returning to the save screen.
        Assert.Equal("Nueva partida", SlotText(0));
    }

    [Fact]
    public void BackGoesToTheScreenBefore()
    {
        using Play play = Start();
        Select(play, "Options", 3f);
        Back(play);
        Assert.True(Shown<TitleScreenUI>());
        Select(play, "Play", 5f);
        Back(play);
        Assert.True(Shown<TitleScreenUI>());
        Select(play, "Play", 5f);
        Select(play, "Slot0", 4.5f);
        Back(play);
        // From the kid choice, Back returns to the save slots, not to the title.
        Assert.True(Shown<SaveFileUI>());
        Assert.False(Shown<KidSelectUI>());
    }

    [Fact]
    public void PressesDuringTheTitlePressAreIgnored()
    {
        using Play play = Start();
        // Two presses sent with no wait between them, then Options after 0.3 seconds. Only the
        // first Play should count, and the screen should end on the save slots.
        Commands.Select("Play");
        Commands.Select("Play");
        play.Seconds(0.3f);
        Select(play, "Options", 5f);

        Assert.True(Shown<SaveFileUI>());
        Assert.False(Shown<OptionsUI>());
        Assert.False(Shown<TitleScreenUI>());
    }

    [Fact]
    public void SaveWithAnotherSceneCountKeepsItsLevelsInTheCurrentList()
    {
        using Play play = new Play();
        // The save keeps only the first two scenes: the first complete and the second unlocked.
        SaveData old = new SaveData { slotInUse = true, sceneSaveDataList = SceneLookup.NewSceneSaveDataList().GetRange(0, 2) };
        old.sceneSaveDataList[0].isComplete = true;
        old.sceneSaveDataList[1].isLocked = false;
        TBData.SerializeObjectToFile(old, "SaveData_Slot1.json");
        // A save holding more scenes than the lookup, as a level removed since leaves it.
        SaveData longer = new SaveData { slotInUse = true, sceneSaveDataList = SceneLookup.NewSceneSaveDataList() };
        // 13 lookup entries plus the old 2 gives 15, two more than the lookup holds.
        longer.sceneSaveDataList.AddRange(old.sceneSaveDataList);
        TBData.SerializeObjectToFile(longer, "SaveData_Slot2.json");

        SaveManager manager = new GameObject("SaveManager").AddComponent<SaveManager>();
        // Loading fills the short save up to the lookup's 13 scenes, keeping both saved entries
        // and taking the rest, still locked, from the lookup.
        List<SceneLookup.SceneSaveData> levels = manager.GetSaveDataFromSlot(1).sceneSaveDataList;
        Assert.Equal(13, levels.Count);
        Assert.True(levels[0].isComplete);
        Assert.False(levels[1].isLocked);
        Assert.Equal(Scene.Forest03, levels[2].scene);
        Assert.True(levels[2].isLocked);
        Assert.Equal(Scene.Junkyard04, levels[12].scene);
        Assert.True(manager.GetSaveDataFromSlot(1).slotInUse);
        // The 15-entry save also comes back with 13 scenes and still in use.
        Assert.Equal(13, manager.GetSaveDataFromSlot(2).sceneSaveDataList.Count);
        Assert.True(manager.GetSaveDataFromSlot(2).slotInUse);
    }

    [Fact]
    public void LevelCompleteCountsTheCriticalPathOnlyTheFirstTime()
    {
        using Play play = new Play();
        GameObject go = new GameObject("SessionManager");
        go.AddComponent<SessionManager>();
        go.AddComponent<SaveManager>();
        // No file is written for slot 0 here.
        SessionManager.instance.InitializeFromSlot(0);
        SaveData data = SessionManager.instance.GetSessionData();
        List<string> log = CaptureLog();

        play.Seconds(2f);
        // Forest02 is index 1 in the list, and about two seconds have passed.
        SessionManager.instance.SetLevelComplete(Scene.Forest02);
        Assert.True(data.sceneSaveDataList[1].isComplete);
        Assert.Equal(Scene.Forest02, data.lastLevelCompleted);
        Assert.InRange(data.criticalPathPlayTime, 1.9f, 2.1f);
        Assert.Contains(log, l => l.StartsWith("Analytics event: Forest02_CompleteFirstTime"));

        SessionManager.instance.SetLevelComplete(Scene.Forest01);
        SessionManager.instance.SetLevelComplete(Scene.Forest02);
        Assert.Equal(Scene.Forest02, data.lastLevelCompleted);
        // The ranges expect about two seconds per call: the two first-time completions give about
        // 4 on the critical path, and all three calls give about 6 in total.
        Assert.InRange(data.criticalPathPlayTime, 3.9f, 4.1f);
        Assert.InRange(data.totalPlayTime, 5.9f, 6.1f);
        Assert.Contains(log, l => l.StartsWith("Analytics event: Forest02_CompleteRepeat"));

        // WorldMap is not a level, so the call is refused with a log line and leaves the last
        // level as it was.
        SessionManager.instance.SetLevelComplete(Scene.WorldMap);
        Assert.Equal(Scene.Forest02, data.lastLevelCompleted);
        Assert.Contains(log, l => l.StartsWith("Attempted to complete WorldMap"));
    }

    [Fact]
    public void CompletionWeighsLevelsAndTreasuresOverThirteenLevels()
    {
        using Play play = Start(() => { SavedGame(0, 13, 13, Scene.Junkyard04); SavedGame(1, 0, 1, Scene.None); });
        Select(play, "Play", 5f);
        Assert.Equal(new[] { "100%", "1%", "New Game" }, new[] { SlotText(0), SlotText(1), SlotText(2) });
    }
}
