/*
 * Runs the game's boot path inside the Play harness and checks what it leaves behind: the manager
 * children and their order, a settings file written once and then read back, console commands
 * reaching the controller's events, a scene change that keeps the first TBManagers, missing or
 * inconsistent settings files, language prefixes and quality culling. Each test opens its own Play
 * in a using statement. Several tests set Engine fields or TBGameSettings statics before the Load
 * or Initialize call whose results they assert. CaptureLog hooks Application.logMessageReceived so
 * that assertions can match logged text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PrineVia;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class BootTests
{
    /// <summary>
    /// Only the message string is kept; the stack trace and log type are dropped. Lines are
    /// appended in the order they are logged for as long as the handler stays subscribed.
    /// </summary>
    static List<string> CaptureLog()
    {
        List<string> lines = new List<string>();
        Application.logMessageReceived += (message, stack, type) => lines.Add(message);
        return lines;
    }

    [Fact]
    public void BootBringsUpManagersAndWritesSettingsOnce()
    {
        using Play play = new Play();
        Engine.SystemLanguage = SystemLanguage.German;
        List<string> log = CaptureLog();
        // German must become the "de_" prefix in the file written under the data folder, with
        // music volume 1. The OnStartup analytics line must be absent right after the load and
        // present within 1.1 seconds of play, so it is logged only after some time has passed.
        play.Load(Scenes.FirstScene);

        // The first three children of the TBManagers object must be the scene, input and audio
        // managers, in that order.
        Transform managers = TBManagers.instance.transform;
        Assert.Equal(new[] { "TBSceneManager", "TBInputManager", "TBAudioManager" },
            new[] { managers.GetChild(0).name, managers.GetChild(1).name, managers.GetChild(2).name });
        TBPlayerSettings saved = JsonUtility.FromJson<TBPlayerSettings>(File.ReadAllText(play.DataFile("settings.json")));
        Assert.Equal("de_", saved.languagePrefix);
        Assert.Equal(1f, saved.musicVolume);
        Assert.DoesNotContain(log, l => l.StartsWith("Analytics event: OnStartup"));
        play.Seconds(1.1f);
        Assert.Contains(log, l => l.StartsWith("Analytics event: OnStartup"));

        // A second run reads the file back, honours an edited language and leaves the file alone.
        File.WriteAllText(play.DataFile("settings.json"), File.ReadAllText(play.DataFile("settings.json")).Replace("de_", "es_"));
        // The time is taken after the test's own edit, so an equal time after the second load
        // means the boot did not write the file again.
        DateTime written = File.GetLastWriteTimeUtc(play.DataFile("settings.json"));
        // The reset comes before the second load, so the "es_" prefix checked next can only have
        // been read from the edited file.
        Engine.Reset();
        play.Load(Scenes.FirstScene);
        Assert.Equal("es_", TBGameSettings.playerSettings.languagePrefix);
        Assert.Equal(written, File.GetLastWriteTimeUtc(play.DataFile("settings.json")));
    }

    [Fact]
    public void ControllerInputReachesTheGame()
    {
        using Play play = new Play();
        play.Load(Scenes.FirstScene);
        int backs = 0;
        List<TBTouchpadSwipe> swipes = new List<TBTouchpadSwipe>();
        TBDaydreamController.instance.OnAppButtonDown += () => backs++;
        TBDaydreamController.instance.OnSwipe += swipes.Add;

        // No frame is stepped between these commands and the asserts, so each text command must
        // raise its controller event within Commands.Run itself: one app-button press, and one
        // Left swipe.
        Commands.Run("back");
        Commands.Run("swipe left");

        Assert.Equal(1, backs);
        Assert.Equal(new[] { TBTouchpadSwipe.Left }, swipes);
    }

    [Fact]
    public void SceneChangeRebuildsPerSceneManagersOnTheFirstTBManagers()
    {
        using Play play = new Play();
        play.Load(Scenes.FirstScene);
        TBManagers first = TBManagers.instance;
        float exitTime = -1f;
        int entered = 0;
        first.SceneManager.OnExitScene += t => exitTime = t;
        first.SceneManager.OnEnterNewScene += () => entered++;

        // The 0.5 passed to ChangeScene must come back as the OnExitScene argument after one
        // frame. The following 0.6 seconds run past that 0.5. By then WorldMap must be active,
        // OnEnterNewScene must have fired once, and exactly one TBManagers must exist, namely the
        // first one.
        first.SceneManager.ChangeScene("WorldMap", 0.5f, false, false);
        play.Frames(1);
        Assert.Equal(0.5f, exitTime);
        play.Seconds(0.6f);

        Assert.Equal("WorldMap", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Same(first, TBManagers.instance);
        Assert.Equal(1, entered);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<TBManagers>());
    }

    [Fact]
    public void MissingServiceIDsLogsAsksForReloadAndKeepsDefaults()
    {
        using Play play = new Play();
        Engine.ResourcesPath = play.DataFolder;
        // Both statics are cleared first, so the asserts show that Initialize left them unset when
        // ServiceIDs could not be read.
        TBGameSettings.controllerRequirements = default(TBControllerRequirements);
        TBGameSettings.playerSettings = null;
        List<string> log = CaptureLog();

        // This test writes no Settings files into the resources folder. Initialize must therefore
        // log the OBB message and a line asking for a reload, keep touchpad support off, and write
        // no settings file.
        TBGameSettings.Initialize();

        Assert.Contains("Failed to access OBB file!", log);
        Assert.Contains(log, l => l.Contains("reload"));
        Assert.False(TBGameSettings.controllerRequirements.touchpadSupported);
        Assert.Null(TBGameSettings.playerSettings);
        Assert.False(File.Exists(play.DataFile("settings.json")));
    }

    [Fact]
    public void ControllerRequirementsAreMadeConsistent()
    {
        using Play play = new Play();
        Engine.ResourcesPath = play.DataFolder;
        Directory.CreateDirectory(Path.Combine(play.DataFolder, "Settings"));
        // An empty ServiceIDs.json is present, so the missing-file path of the previous test is
        // not taken. The controller file denies gamepad, motion control and touchpad but turns on
        // the features that depend on them. Initialize must switch each dependent flag off and
        // bring both motion controller counts (2 and 1) to zero.
        File.WriteAllText(Path.Combine(play.DataFolder, "Settings", "ServiceIDs.json"), "{}");
        File.WriteAllText(Path.Combine(play.DataFolder, "Settings", "ControllerSettings.json"),
            "{\"requirements\":{\"gamepadSupported\":false,\"gamepadEmulatesTouchpad\":true,\"trackGamepad\":true," +
            "\"motionControlSupported\":false,\"maxMotionControllers\":2,\"minMotionControllers\":1," +
            "\"touchpadSupported\":false,\"mouseEmulatesTouchpad\":true}}");

        TBGameSettings.Initialize();

        TBControllerRequirements r = TBGameSettings.controllerRequirements;
        Assert.False(r.gamepadEmulatesTouchpad || r.trackGamepad || r.mouseEmulatesTouchpad);
        Assert.Equal(0, r.maxMotionControllers + r.minMotionControllers);
    }

    [Fact]
    public void UnmappedSystemLanguageFallsBackToEnglishPrefixButKeepsTheLanguage()
    {
        using Play play = new Play();
        Engine.SystemLanguage = SystemLanguage.Japanese;

        // Japanese has no prefix of its own here, so the prefix falls back to "en_", while
        // languageFull still records Japanese.
        TBGameSettings.Initialize();

        Assert.Equal("en_", TBGameSettings.playerSettings.languagePrefix);
        Assert.Equal(SystemLanguage.Japanese, TBGameSettings.playerSettings.languageFull);
    }

    [Fact]
    public void CullingKeepsObjectsWhoseBoundsIncludeTheQualityInclusively()
    {
        using Play play = new Play();
        TBGameSettings.Initialize();
        TBCullObject atTop = new GameObject("atTop").AddComponent<TBCullObject>();
        atTop.lowestAllowed = TBQualityLevel.PCHigh;
        atTop.highestAllowed = TBQualityLevel.PCHigh;
        TBCullObject below = new GameObject("below").AddComponent<TBCullObject>();
        below.highestAllowed = TBQualityLevel.PCLow;

        // The first object survives only if the quality chosen at Initialize is PCHigh and the
        // bounds are inclusive. The second object, capped at PCLow, must be removed. A frame is
        // stepped before the checks because Destroy takes effect at the end of a frame, and ==
        // null is the engine's destroyed-object test.
        TBGameSettings.CullIncompatibleSceneObjects(new[] { atTop, below });
        play.Frames(1);

        Assert.True(atTop != null);
        Assert.True(below == null);
    }
}
