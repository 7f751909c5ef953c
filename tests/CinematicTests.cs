/*
 * Drives three cinematics through a Play session and checks what the player would see and hear at
 * each stage. The opening cinematic is built by a hook wrapped around Engine.BuildScene. The storm
 * and ending cinematics are built inside Engine.Loading after their level is loaded. Each test
 * then advances frames and seconds and asserts on singletons such as the follow camera, the fade,
 * the kid and the camera zone manager. Unity log messages are collected per test instance, so
 * sound checks search that log for MasterAudio play lines, and Log.Clear before the action keeps
 * messages from the load from satisfying them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DarkTonic.MasterAudio;
using daydreamrenderer;
using PrineVia;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>The cinematics. Each test adds the cinematic to a level as its scene file would.</summary>
public class CinematicTests : System.IDisposable
{
    /// <summary>
    /// Every message Unity logs while this instance is subscribed, in arrival order; Played scans
    /// it by prefix.
    /// </summary>
    readonly List<string> Log = new List<string>();
    void OnLog(string message, string stackTrace, LogType type) { Log.Add(message); }
    /// <summary>
    /// Subscribing in the constructor and unsubscribing in Dispose limits the log to one test,
    /// because xUnit creates a new instance for each test and disposes it afterwards.
    /// </summary>
    public CinematicTests() { Application.logMessageReceived += OnLog; }
    public void Dispose() { Application.logMessageReceived -= OnLog; }

    /// <summary>
    /// Covers private fields whether static or instance, so one flag set serves both reflection
    /// readers below.
    /// </summary>
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
    /// <summary>
    /// Reads TBFade's private static _alpha, hence the null target; the tests expect 1 once the
    /// view has faded to white and 0 once it has cleared.
    /// </summary>
    static float Fade() { return (float)typeof(TBFade).GetField("_alpha", Private).GetValue(null); }
    /// <summary>
    /// Reads the private _rooted flag of the follow camera singleton; the opening test expects true
    /// while the cinematic holds control and false after it hands control back.
    /// </summary>
    static bool Rooted() { return (bool)typeof(ThirdPersonFollowCamera).GetField("_rooted", Private).GetValue(ThirdPersonFollowCamera.instance); }

    /// <summary>
    /// Prefix match, so a line such as "MasterAudio: play 'x' following Y" counts for sound x
    /// whatever follows the closing quote.
    /// </summary>
    bool Played(string sound) { return Log.Exists(m => m.StartsWith("MasterAudio: play '" + sound + "'")); }

    /// <summary>
    /// SetParent with worldPositionStays false, then localPosition, so position is relative to the
    /// parent, or world space when parent is null.
    /// </summary>
    static GameObject NewObject(string name, Transform parent = null, Vector3 position = default)
    {
        GameObject g = new GameObject(name);
        g.transform.SetParent(parent, false);
        g.transform.localPosition = position;
        return g;
    }

    static DynamicSoundGroupCreator Sounds(string name) { return NewObject(name).AddComponent<DynamicSoundGroupCreator>(); }

    /// <summary>
    /// Gives each atlas renderer its own new material, so the opening test can compare
    /// sharedMaterial by reference to see a swap.
    /// </summary>
    static Renderer Atlas(string name, Transform parent)
    {
        MeshRenderer r = NewObject(name, parent).AddComponent<MeshRenderer>();
        r.sharedMaterial = new Material((Shader)null);
        return r;
    }

    /// <summary>
    /// Builds the hierarchy the fade sphere is given: a named material on the root, a Canvas child
    /// holding the circle Image, and a ParticleSystem child. Both the opening and the ending use
    /// it.
    /// </summary>
    static CinematicFadeSphere FadeSphere()
    {
        GameObject sphere = NewObject("CinematicFadeSphere");
        sphere.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "FadeSphere" };
        GameObject canvas = NewObject("Canvas", sphere.transform);
        canvas.AddComponent<Canvas>();
        NewObject("Particles", sphere.transform).AddComponent<ParticleSystem>();
        CinematicFadeSphere fade = sphere.AddComponent<CinematicFadeSphere>();
        fade.circleImage = NewObject("Circle", canvas.transform).AddComponent<Image>();
        return fade;
    }

    /// <summary>Forest01's opening: two story panels in their own zone, the whited-out world, the fade
    /// sphere, the raise-hand and wave prompts; the level's movement lesson waits for it.</summary>
    static CinematicIntroSequence Intro()
    {
        // The sphere is not kept here; the opening test reaches it later through
        // CinematicFadeSphere.instance.
        FadeSphere();
        ParticleSystem vfx = NewObject("VFX_HandForming").AddComponent<ParticleSystem>();
        // The hand-forming effect starts inactive and is registered with PoolBoss as a pooling
        // item keyed by its transform.
        vfx.gameObject.SetActive(false);
        PoolBoss.Instance.AddPoolingGroup(new List<PoolBossItem> { new PoolBossItem { prefabTransform = vfx.transform } });

        CinematicIntroSequence intro = NewObject("CinematicIntro").AddComponent<CinematicIntroSequence>();
        intro.sharedSounds = Sounds("SharedSounds");
        intro.boySounds = Sounds("BoySounds");
        intro.girlSounds = Sounds("GirlSounds");
        // The panel zone sits 50 units above the level; the test expects the follow camera at this
        // zone's position while the panels show.
        CameraZone panelZone = NewObject("StoryPanelZone", null, new Vector3(0f, 50f, 0f)).AddComponent<CameraZone>();
        panelZone.disableWhenNotActive = false;
        intro.storyPanelSequence = NewObject("StoryPanels", panelZone.transform).AddComponent<StoryPanelSequence>();
        // With a 3 second duration per panel, the test's 3.2 seconds after turning to the second
        // panel is enough for the last panel to run out.
        intro.storyPanelSequence.panelDuration = 3f;
        // Both panels start inactive; the test expects the first to be active after two frames and
        // the second after one click.
        NewObject("Panel1", intro.storyPanelSequence.transform).SetActive(false);
        NewObject("Panel2", intro.storyPanelSequence.transform).SetActive(false);
        // Parented to the level's ZoneA, 2 units back along z; the test expects the zone manager
        // to be in this zone once the white fade reaches 1.
        intro.introZone = NewObject("IntroZone", LevelScene.ZoneA, new Vector3(0f, 0f, -2f)).AddComponent<CameraZone>();

        GameObject trees = NewObject("Trees");
        Atlas("TreeAtlas", trees.transform);
        intro.atlasGroups = new[] { trees };
        // The tree atlas is the one swapped; the test expects it to end up sharing the material of
        // targetEnvironmentAtlases[0].
        intro.environmentAtlases = new[] { trees.GetComponentInChildren<Renderer>() };
        intro.whiteoutAtlasMaterials = new[] { new Material((Shader)null) { name = "Whiteout" } };
        intro.targetEnvironmentAtlases = new[] { Atlas("ForestAtlas", intro.transform) };
        intro.environmentContainers = new[] { NewObject("Rocks") };

        intro.raiseHandSequence = NewObject("RaiseHandTutorial").AddComponent<TutorialSequences>();
        intro.raiseHandSequence.sequence = TutorialSequences.Sequence.RaiseHand;
        intro.waveSequence = NewObject("WaveTutorial").AddComponent<TutorialSequences>();
        intro.waveSequence.sequence = TutorialSequences.Sequence.WaveAtKid;
        intro.movementSequence = Object.FindObjectOfType<TutorialSequences>();
        intro.movementSequence.startOnLoad = false;
        // Both prompts get the movement sequence's displayPositions array itself, not a copy, so
        // all three read the same positions.
        foreach (TutorialSequences t in new[] { intro.raiseHandSequence, intro.waveSequence })
            t.displayPositions = intro.movementSequence.displayPositions;
        intro.startTreeCollider = NewObject("StartTree", null, new Vector3(-2f, 0f, 3f)).AddComponent<BoxCollider>();
        // Starts disabled; the test expects it still disabled after control returns and enabled
        // only once the player calls the kid and aims at the Key.
        intro.startTreeCollider.enabled = false;
        return intro;
    }

    [Fact]
    public void TheOpeningCinematicTakesControlPlaysTheStoryAndHandsControlBack()
    {
        using var play = new Play();
        CinematicIntroSequence intro = null;
        // The closure builds the intro right after the level whenever a scene is built during
        // Load, and captures it for the assertions.
        var level = Engine.BuildScene;
        Engine.BuildScene = s => { level(s); intro = Intro(); };
        Log.Clear();
        // An 80 degree pitch holds the hand lowered; switching to identity later is the step the
        // test treats as raising the hand.
        DeviceInput.Orientation = Quaternion.Euler(80f, 0f, 0f);
        play.Load("Forest01");
        // Two frames in, the cinematic must have taken control: player input and kid inactive,
        // camera rooted at the panel zone, first panel shown.
        play.Frames(2);
        Transform panels = intro.storyPanelSequence.transform;
        Assert.False(PlayerInput.instance.gameObject.activeSelf);
        Assert.False(Kid.instance.gameObject.activeSelf);
        Assert.True(Rooted());
        Assert.True(panels.GetChild(0).gameObject.activeSelf);
        Assert.Equal(panels.parent.position, ThirdPersonFollowCamera.instance.transform.position);
        // A click turns to the next panel; the last one runs out, then the view fades to white.
        Commands.Run("click");
        Commands.Run("release");
        Assert.True(panels.GetChild(1).gameObject.activeSelf);
        // 3.2 seconds passes the 3 second panel duration, so the second panel ends; one more
        // second brings the white fade to 1.
        play.Seconds(3.2f);
        Assert.False(panels.GetChild(1).gameObject.activeSelf);
        play.Seconds(1f);
        Assert.Equal(1f, Fade());
        Assert.Same(intro.introZone, CameraZoneManager.instance.GetCurrentZone());
        Assert.True(Kid.instance.gameObject.activeSelf);
        // Another 4.5 seconds and the fade must be back at 0 with the kid active in the intro
        // zone.
        play.Seconds(4.5f);
        Assert.Equal(0f, Fade());
        // The player raises the hand; the world is revealed and the kid waits for a wave.
        DeviceInput.Orientation = Quaternion.identity;
        play.Seconds(16f);
        Assert.True(Played("intro_hand_appear_sfx_bed"));
        Assert.False(CinematicFadeSphere.instance.gameObject.activeSelf);
        Assert.Same(intro.targetEnvironmentAtlases[0].sharedMaterial, intro.environmentAtlases[0].sharedMaterial);
        // Twelve steps of 0.15 seconds alternating 30 and -30 degrees of yaw, 1.8 seconds in all,
        // form the wave the kid waits for.
        for (int i = 0; i < 12; i++)
        {
            DeviceInput.Orientation = Quaternion.Euler(0f, i % 2 == 0 ? 30f : -30f, 0f);
            play.Seconds(0.15f);
        }
        // After 11.5 more seconds control must be back: input active, camera unrooted, and the
        // message one of the two localized movement-start texts.
        play.Seconds(11.5f);
        Assert.True(PlayerInput.instance.gameObject.activeSelf);
        Assert.False(Rooted());
        Assert.Contains(TutorialMessage.instance.text.text, new[] { "01", "02" }.Select(n => I2.Loc.ScriptLocalization.Get("Tutorial_MovementStart_" + n)));
        Assert.False(intro.startTreeCollider.enabled);
        // The player calls the kid and points where it should go.
        KidCoreTests.Aim(Kid.instance.transform.position + Vector3.up * 0.5f);
        Commands.Run("click");
        KidCoreTests.Aim(GameObject.Find("Key").transform.position);
        Assert.True(intro.startTreeCollider.enabled);
    }

    [Fact]
    public void TheForestStormDarkensTheSkyRainsAndThundersUntilAFade()
    {
        using var play = new Play();
        play.Load("Forest03");
        ForestEndingSequence storm = null;
        // The storm's objects are added through Engine.Loading after the Load call, and one frame
        // passes before the storm is toggled.
        Engine.Loading(() =>
        {
            NewObject("skyDome").AddComponent<MeshRenderer>().material = new Material((Shader)null) { name = "Sky" };
            NewObject("DaydreamRenderer").AddComponent<DaydreamRenderer>();
            storm = NewObject("ForestEndingSequence").AddComponent<ForestEndingSequence>();
            storm.rainSystem = NewObject("Rain");
            storm.rainSystem.SetActive(false);
            storm.distantThunderColor = Color.gray;
        });
        play.Frames(1);
        // Cleared so the sound checks below only see lines logged after the storm starts.
        Log.Clear();
        storm.ToggleRainstorm();
        play.Seconds(1.5f);
        Assert.True(storm.rainSystem.activeInHierarchy);
        Assert.Same(TBCameraRig.instance.transform, storm.rainSystem.transform.parent);
        Assert.False(SkyboxContainer.instance.ambientParticles.gameObject.activeSelf);
        Assert.True(Played("forest_thunderstorm_rain_loop") && Played("forest_thunderstorm_close_thunder"));
        // The first strike's flash is over.
        Assert.Equal(0.065f, RenderSettings.fogDensity, 3);
        Assert.True(storm.darkSkyColor == RenderSettings.fogColor);
        Assert.True(storm.darkSkyColor == GameObject.Find("skyDome").GetComponent<MeshRenderer>().material.GetColor("_SkyColor"));
        play.Seconds(4f);
        Assert.True(Played("forest_thunderstorm_distant_thunder"));
        // The level's closing fade: the strike waiting when it starts is the last.
        int strikes = Log.Count(m => m.Contains("distant_thunder"));
        TBFade.FadeOut(8f);
        play.Seconds(10f);
        Assert.Equal(strikes, Log.Count(m => m.Contains("distant_thunder")));
    }

    [Fact]
    public void TheEndingSlowsTimeTakesTheSelfieFlashesAndShowsTheStoryPanelBeforeTheCredits()
    {
        using var play = new Play();
        play.Load("Junkyard03");
        EndingCinematic ending = null;
        Engine.Loading(() =>
        {
            ending = NewObject("EndingCinematic").AddComponent<EndingCinematic>();
            // The slow-motion sound group name sits on the cinematic's object; the test expects
            // "ending_slowmo" to be played after SlowTime.
            ending.gameObject.AddComponent<TriggeredAudio>().soundGroupName = "ending_slowmo";
            ending.boySounds = Sounds("BoyEndingSounds");
            ending.girlSounds = Sounds("GirlEndingSounds");
            ending.kidStartingPoint = NewObject("KidMark", null, new Vector3(1f, 0f, 3f)).transform;
            ending.selfieLocation = NewObject("SelfieSpot", null, new Vector3(1f, 1.2f, 5f)).transform;
            ending.timeEaseIn = ending.timeEaseOut = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            ending.ScriptedSequence = NewObject("EndingSequence").AddComponent<ScriptedSequence>();
            // The scripted sequence holds a single interruptable action group named Wait.
            NewObject("Wait", ending.ScriptedSequence.transform).AddComponent<ScriptedActionGroup>().interruptable = true;
            ending.DumpTruck = NewObject("DumpTruck").AddComponent<Animator>();
            ending.Mattress = NewObject("Mattress").AddComponent<Animator>();
            ending.Dog = NewObject("EndingDog").AddComponent<Animator>();
            ending.Dog.gameObject.AddComponent<EndingDog>();
            ending.creditsZone = NewObject("CreditsZone", null, new Vector3(0f, 30f, 0f)).AddComponent<CameraZone>();
            ending.storyPanel = NewObject("EndingStoryPanel").AddComponent<EndingStoryPanel>();
            ending.storyPanel.creditsSequence = NewObject("Credits");
            ending.storyPanel.creditsSequence.SetActive(false);
            ending.storyPanel.photoGroup = NewObject("Photo", ending.storyPanel.transform).AddComponent<CanvasGroup>();
            ending.storyPanel.handImage = NewObject("Hand", ending.storyPanel.transform).AddComponent<Image>();
            ending.storyPanel.fadeSphere = FadeSphere();
            // The camera is at (1, 1, 3.5) and its flash 0.1 above it, at (1, 1.1, 3.5). After
            // End, the test looks for a VFX_GrabHandle object within 0.01 of that point.
            InstantCamera camera = NewObject("InstantCamera", null, new Vector3(1f, 1f, 3.5f)).AddComponent<InstantCamera>();
            camera.flashLocation = NewObject("Flash", camera.GetComponent<Transform>(), Vector3.up * 0.1f).transform;
        });
        play.Frames(1);
        Log.Clear();
        // The scene's events, in the order the sequence and the animations raise them.
        ending.Play();
        play.Seconds(1.1f);
        Assert.Equal(ending.kidStartingPoint.position, Kid.instance.transform.position);
        // After 6 seconds of SlowTime the time scale must be 0; after ResetTimeSpeed and 2.5
        // seconds it must be back to 1.
        ending.SlowTime();
        play.Seconds(6f);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Played("ending_slowmo"));
        ending.ResetTimeSpeed();
        play.Seconds(2.5f);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Played("k_vo_ending"));
        ending.MoveCameraForSelfie();
        play.Seconds(0.3f);
        // After 0.3 seconds the follow camera must be within 0.1 of the selfie spot.
        Assert.InRange(Vector3.Distance(ending.selfieLocation.position, ThirdPersonFollowCamera.instance.transform.position), 0f, 0.1f);
        ending.End();
        play.Frames(2);
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("VFX_GrabHandle") && Vector3.Distance(t.position, new Vector3(1f, 1.1f, 3.5f)) < 0.01f);
        play.Seconds(1f);
        Assert.False(InstantCamera.instance.gameObject.activeSelf);
        Assert.Same(ending.creditsZone, CameraZoneManager.instance.GetCurrentZone());
        Assert.False(Kid.instance.gameObject.activeSelf);
        // Five more seconds bring the photo to full alpha; eleven more show the credits, hide the
        // panel and clear the fade.
        play.Seconds(5f);
        Assert.Equal(1f, ending.storyPanel.photoGroup.alpha);
        play.Seconds(11f);
        Assert.True(ending.storyPanel.creditsSequence.activeSelf);
        Assert.False(ending.storyPanel.gameObject.activeSelf);
        Assert.Equal(0f, Fade());
    }
}
