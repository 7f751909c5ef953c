using System.Collections.Generic;
using System.Reflection;
using DarkTonic.MasterAudio;
using daydreamrenderer;
using PrineVia;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The cinematics (issue 12): the opening, the forest storm and the ending. Each test adds the
/// cinematic's objects to a level as that level's scene file would.
/// </summary>
public class CinematicTests
{
    static readonly List<string> Log = new List<string>();
    static void OnLog(string m, string s, LogType t) { Log.Add(m); }

    static float Fade() { return (float)typeof(TBFade).GetField("_alpha", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }

    static bool Rooted() { return (bool)typeof(ThirdPersonFollowCamera).GetField("_rooted", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ThirdPersonFollowCamera.instance); }

    static bool Played(string sound) { return Log.Exists(m => m.StartsWith("MasterAudio: play '" + sound + "'")); }

    static GameObject Obj(string name, Transform parent = null, Vector3 position = default)
    {
        GameObject g = new GameObject(name);
        g.transform.SetParent(parent, false);
        g.transform.localPosition = position;
        return g;
    }

    static T Sounds<T>(T cinematic) where T : CinematicSequence
    {
        cinematic.sharedSounds = Obj("SharedSounds").AddComponent<DynamicSoundGroupCreator>();
        cinematic.boySounds = Obj("BoySounds").AddComponent<DynamicSoundGroupCreator>();
        cinematic.girlSounds = Obj("GirlSounds").AddComponent<DynamicSoundGroupCreator>();
        return cinematic;
    }

    static Renderer Atlas(string name, Transform parent)
    {
        MeshRenderer r = Obj(name, parent).AddComponent<MeshRenderer>();
        r.sharedMaterial = new Material((Shader)null) { name = name };
        return r;
    }

    static CinematicFadeSphere FadeSphere()
    {
        GameObject sphere = Obj("CinematicFadeSphere");
        sphere.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "FadeSphere" };
        GameObject canvas = Obj("Canvas", sphere.transform);
        canvas.AddComponent<Canvas>();
        Obj("Particles", sphere.transform).AddComponent<ParticleSystem>();
        CinematicFadeSphere fade = sphere.AddComponent<CinematicFadeSphere>();
        fade.circleImage = Obj("Circle", canvas.transform).AddComponent<Image>();
        return fade;
    }

    /// <summary>Forest01's opening: two story panels in their own zone, the whited-out world and its
    /// atlases, the fade sphere, the raise-hand and wave prompts, the kid's IK.</summary>
    static CinematicIntroSequence Intro()
    {
        FadeSphere();
        GameObject vfx = Obj("VFX_HandForming");
        vfx.AddComponent<ParticleSystem>();
        vfx.SetActive(false);
        PoolBoss.Instance.AddPoolingGroup(new List<PoolBossItem> { new PoolBossItem { prefabTransform = vfx.transform } });

        CinematicIntroSequence intro = Sounds(Obj("CinematicIntro").AddComponent<CinematicIntroSequence>());
        CameraZone panelZone = Obj("StoryPanelZone", null, new Vector3(0f, 50f, 0f)).AddComponent<CameraZone>();
        panelZone.disableWhenNotActive = false;
        intro.storyPanelSequence = Obj("StoryPanels", panelZone.transform).AddComponent<StoryPanelSequence>();
        intro.storyPanelSequence.panelDuration = 3f;
        Obj("Panel1", intro.storyPanelSequence.transform).SetActive(false);
        Obj("Panel2", intro.storyPanelSequence.transform).SetActive(false);
        intro.introZone = Obj("IntroZone", LevelScene.ZoneA, new Vector3(0f, 0f, -2f)).AddComponent<CameraZone>();

        GameObject trees = Obj("Trees");
        Atlas("TreeAtlas", trees.transform);
        intro.atlasGroups = new[] { trees };
        intro.environmentAtlases = new[] { trees.GetComponentInChildren<Renderer>() };
        intro.whiteoutAtlasMaterials = new[] { new Material((Shader)null) { name = "Whiteout" } };
        intro.targetEnvironmentAtlases = new[] { Atlas("ForestAtlas", intro.transform) };
        intro.environmentContainers = new[] { Obj("Rocks") };

        intro.raiseHandSequence = Obj("RaiseHandTutorial").AddComponent<TutorialSequences>();
        intro.raiseHandSequence.sequence = TutorialSequences.Sequence.RaiseHand;
        intro.waveSequence = Obj("WaveTutorial").AddComponent<TutorialSequences>();
        intro.waveSequence.sequence = TutorialSequences.Sequence.WaveAtKid;
        intro.movementSequence = Object.FindObjectOfType<TutorialSequences>();
        intro.movementSequence.startOnLoad = false;
        foreach (TutorialSequences t in new[] { intro.raiseHandSequence, intro.waveSequence })
            t.displayPositions = intro.movementSequence.displayPositions;
        intro.startTreeCollider = Obj("StartTree", null, new Vector3(-2f, 0f, 3f)).AddComponent<BoxCollider>();
        intro.startTreeCollider.enabled = false;
        return intro;
    }

    [Fact]
    public void TheOpeningCinematicTakesControlPlaysTheStoryAndHandsControlBack()
    {
        using var play = new Play();
        CinematicIntroSequence intro = null;
        var level = Engine.BuildScene;
        Engine.BuildScene = s => { level(s); intro = Intro(); };
        Log.Clear();
        Application.logMessageReceived += OnLog;
        try
        {
            DeviceInput.Orientation = Quaternion.Euler(80f, 0f, 0f);
            play.Load("Forest01");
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
            play.Seconds(3.2f);
            Assert.False(panels.GetChild(1).gameObject.activeSelf);
            play.Seconds(1f);
            Assert.Equal(1f, Fade());
            Assert.Same(intro.introZone, CameraZoneManager.instance.GetCurrentZone());
            Assert.True(Kid.instance.gameObject.activeSelf);
            Assert.True(CinematicFadeSphere.instance.gameObject.activeSelf);
            play.Seconds(4.5f);
            Assert.Equal(0f, Fade());
            // The player raises the hand; the world is revealed and the kid waits for a wave.
            DeviceInput.Orientation = Quaternion.identity;
            play.Seconds(16f);
            Assert.True(Played("intro_hand_appear_sfx_bed"));
            Assert.False(CinematicFadeSphere.instance.gameObject.activeSelf);
            Assert.True(GameObject.Find("Rocks").activeSelf);
            Assert.Same(intro.targetEnvironmentAtlases[0].sharedMaterial, intro.environmentAtlases[0].sharedMaterial);
            Assert.False(PlayerInput.instance.gameObject.activeSelf);
            for (int i = 0; i < 12; i++)
            {
                DeviceInput.Orientation = Quaternion.Euler(0f, i % 2 == 0 ? 30f : -30f, 0f);
                play.Seconds(0.15f);
            }
            play.Seconds(11.5f);
            Assert.True(PlayerInput.instance.gameObject.activeSelf);
            Assert.False(Rooted());
//X            Assert.Equal(I2.Loc.ScriptLocalization.Get("Tutorial_MovementStart_01"), TutorialMessage.instance.text.text);
            Log.Add("TXT " + TutorialMessage.instance.text.text + " / " + TutorialMessage.instance.bubble.gameObject.activeSelf);
            Assert.False(intro.startTreeCollider.enabled);
            ItemTests.Send(GameObject.Find("Key"));
            play.Frames(2);
            Assert.True(intro.startTreeCollider.enabled);
            Assert.True(Played("Cinematic_WindLoop"));
        }
        finally { Application.logMessageReceived -= OnLog; System.IO.File.WriteAllLines("/tmp/cin.log", Log); }
    }
}
