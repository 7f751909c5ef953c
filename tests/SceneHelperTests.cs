/*
 * Tests for the scene-wide helpers that the game sets up on entering a level: sound groups and
 * ambience, audio triggers and stingers, PoolBoss pools, light and layer culling, vertex-colour
 * lights, the skybox, paused particles and camera points. xUnit builds a new instance of the class
 * for each test, so each test gets its own Play and its own log list, and Dispose releases both.
 * The log is filled from Application.logMessageReceived, which is how MasterAudio's play lines are
 * checked. The small static helpers count scene objects by name; Pooled also counts inactive
 * objects under the pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using PrineVia;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Ambience, sound groups, pools, culling, skybox, particles and camera points, entered as the game
/// enters a level.
/// </summary>
public class SceneHelperTests : IDisposable
{
    /// <summary>
    /// The Play is made in a field initializer, so the engine reset and the temporary data folder
    /// are in place before the log handler is attached in the constructor.
    /// </summary>
    readonly Play _play = new Play();
    readonly List<string> _log = new List<string>();

    public SceneHelperTests() { Application.logMessageReceived += OnLog; }

    public void Dispose()
    {
        // The handler is removed before the Play is disposed, so nothing logged during teardown is
        // added to a list that no test will read.
        Application.logMessageReceived -= OnLog;
        _play.Dispose();
    }

    void OnLog(string message, string stack, LogType type) { _log.Add(message); }

    /// <summary>
    /// Finds every transform in the loaded scene, which is how the tests check that a cloned sound
    /// group or marker exists exactly once, or not at all.
    /// </summary>
    static int Count(string name) { return UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == name); }

    /// <summary>
    /// The tests assume a loaded level has a PoolBoss. First throws if none is found.
    /// </summary>
    static PoolBoss Pools() { return UnityEngine.Object.FindObjectsOfType<PoolBoss>().First(); }

    /// <summary>
    /// Passing true includes inactive children, so despawned pool items are counted too.
    /// </summary>
    static int Pooled(string item) { return Pools().GetComponentsInChildren<Transform>(true).Count(t => t.name == item); }

    [Fact]
    public void EnteringALevelLoadsItsSoundGroupsOnceAndPlaysItsAmbience()
    {
        _play.Load("Forest01");
        // One clone of each group shows the groups are loaded once per level, not once per object
        // that asks for them.
        Assert.Equal(1, Count("CommonSounds-Boy(Clone)"));
        Assert.Equal(1, Count("FootstepSounds(Clone)"));
        Assert.Equal(1, Count("ForestSounds(Clone)"));
        Assert.Contains("MasterAudio: play 'Forest_WindAmbiance_L' following New Game Object", _log);
        Assert.Contains("MasterAudio: play 'Forest_WindAmbiance_R' following New Game Object", _log);

        _play.Seconds(1f);
        _play.Load("Forest02");
        // Loading the next level removes the previous level's groups, and the check comes right
        // after the load's one frame.
        Assert.Equal(0, Count("ForestSounds(Clone)"));
        Assert.Equal(0, Count("CommonSounds-Boy(Clone)"));
    }

    [Fact]
    public void ALevelLoadsTheGroupsOfItsOwnEnvironment()
    {
        _play.Load("Caves01");
        _play.Frames(1);
        Assert.Equal(1, Count("CaveSounds(Clone)"));
        Assert.Equal(0, Count("ForestSounds(Clone)"));
        // The pool holds two of the cave landing effect and none of the forest one, so the pools
        // follow the level's environment as well.
        Assert.Equal(2, Pooled("Cave-Landing-VFX"));
        Assert.Equal(0, Pooled("Forest-Landing-VFX"));
        Assert.Contains("MasterAudio: play 'cav_amb_L' following New Game Object", _log);
    }

    [Fact]
    public void AmbienceStopsAndCrossfadesWhenAsked()
    {
        _play.Load("Forest01");
        AmbientSoundController ambience = AmbientSoundController.instance;
        SoundGroupVariation oldLeft = ambience.GetLeftTrack().ActingVariation;
        // The crossfade starts the new pair at zero volume, and 0.6 seconds later the old pair is
        // silent and the new one is at full volume.
        ambience.CrossfadeToNewTrack(LevelDefinitions.AmbianceTracks.Storm);
        SoundGroupVariation newLeft = ambience.GetLeftTrack().ActingVariation;
        Assert.Contains("MasterAudio: play 'for_storm_R' following New Game Object", _log);
        Assert.Equal(0f, newLeft.VarAudio.volume);
        _play.Seconds(0.6f);
        Assert.Equal(0f, oldLeft.VarAudio.volume, 3);
        Assert.Equal(1f, newLeft.VarAudio.volume, 3);

        ambience.StopAmbienceTracks(1f);
        _play.Seconds(0.5f);
        // Half a second into a one-second stop the volume is about halfway down, which shows the
        // fade is gradual.
        Assert.InRange(newLeft.VarAudio.volume, 0.4f, 0.6f);
        _play.Seconds(0.6f);
        Assert.Equal(0f, ambience.GetRightTrack().ActingVariation.VarAudio.volume, 3);
    }

    [Fact]
    public void TriggeredAudioPlaysFadesAndStartsTheMusic()
    {
        _play.Load("Forest01");
        TriggeredAudio audio = new GameObject("Creek").AddComponent<TriggeredAudio>();
        audio.soundGroupName = "creek_loop";
        audio.PlaySound();
        Assert.Contains("MasterAudio: play 'creek_loop' following Creek", _log);

        audio.FadeInSound2D(1f);
        // Last picks the newest variation with this name, the one this trigger started, instead of
        // one from an earlier play.
        AudioSource source = UnityEngine.Object.FindObjectsOfType<SoundGroupVariation>().Last(v => v.name == "creek_loop").VarAudio;
        Assert.Equal(0f, source.volume);
        _play.Seconds(1.1f);
        Assert.Equal(1f, source.volume);
        audio.FadeOutSound2D(0.5f);
        _play.Seconds(0.6f);
        Assert.Equal(0f, source.volume);

        audio.StartMusic();
        Assert.Contains("MasterAudio: playlist controller 'MasterPlaylistController' plays 'ForestMusic song 1' of playlist 'ForestMusic'", _log);
    }

    [Fact]
    public void AStingerLowersThePlaylistsWhileItPlays()
    {
        _play.Load("Forest01");
        _play.Frames(1);
        PlaylistController music = UnityEngine.Object.FindObjectOfType<PlaylistController>();
        // The stinger's clip is two seconds long (the group's audio data).
        AudioSource clip = MasterAudio.PlaySound("Stinger_Tiny").ActingVariation.VarAudio;
        clip.Stop();
        // The replacement clip is 88200 samples at 44100 Hz, which is 2 seconds. The stinger then
        // plays this clip, so its length is known: the playlist is lowered to 0.5 at 1 second and
        // back to 1 by 2.6 seconds.
        clip.clip = AudioClip.Create("Stinger_Tiny", 88200, 1, 44100, false);
        StingerTrigger stinger = new GameObject("Stinger").AddComponent<StingerTrigger>();
        stinger.stingerType = StingerTrigger.StingerType.Tiny;
        stinger.PlayStinger();
        _play.Seconds(1f);
        Assert.Equal(0.5f, music.PlaylistVolume);
        _play.Seconds(1.6f);
        Assert.Equal(1f, music.PlaylistVolume);
    }

    [Fact]
    public void PoolsAreRegisteredOnceAndReuseTheirObjects()
    {
        _play.Load("Forest01");
        _play.Frames(1);
        Assert.Equal(2, Pooled("VFX_HandleLocked"));
        Assert.Equal(2, Pooled("Forest-Landing-VFX"));
        // The pool starts with two items, so a third spawn makes it grow to three.
        Transform a = PoolBoss.SpawnInPool("VFX_HandleLocked", Vector3.one, Quaternion.identity);
        Transform b = PoolBoss.SpawnInPool("VFX_HandleLocked", Vector3.one, Quaternion.identity);
        Transform c = PoolBoss.SpawnInPool("VFX_HandleLocked", Vector3.one, Quaternion.identity);
        Assert.Equal(3, Pooled("VFX_HandleLocked"));
        PoolBoss.Despawn(c);
        // A despawned item goes back to the pool and is the one handed out by the next spawn.
        Assert.Same(c, PoolBoss.SpawnInPool("VFX_HandleLocked", Vector3.zero, Quaternion.identity));
        _play.Seconds(1.1f);
        Assert.False(a.gameObject.activeSelf || b.gameObject.activeSelf || c.gameObject.activeSelf);

        _play.Load("Forest02");
        _play.Frames(1);
        // After the next level loads, the pool keeps its grown count of three and the landing
        // effect keeps its two, so registering the level's pools again adds no new items.
        Assert.Equal(3, Pooled("VFX_HandleLocked"));
        Assert.Equal(2, Pooled("Forest-Landing-VFX"));
    }

    [Fact]
    public void ALampFadesOutWhenTheKidIsFarAndBackWhenItNears()
    {
        _play.Load("Forest01");
        Light lamp = GameObject.Find("Lamp").GetComponent<Light>();
        Vector3 post = lamp.transform.position;
        // Moving the lamp 25 units from the kid puts it beyond its cull distance. Within 4.1
        // seconds it fades to zero intensity and is switched off.
        lamp.transform.position = Kid.instance.transform.position + new Vector3(0f, 3f, 25f);
        _play.Seconds(4.1f);
        Assert.False(lamp.enabled);
        Assert.Equal(0f, lamp.intensity);

        lamp.transform.position = post;
        // Back at its post, the lamp is switched on again within 3.1 seconds, and a second later
        // it is back at its full intensity of 1.5.
        _play.Seconds(3.1f);
        Assert.True(lamp.enabled);
        _play.Seconds(1f);
        Assert.Equal(1.5f, lamp.intensity);
    }

    [Fact]
    public void CullDistancesAreTwentyToTheKidAndFortyToTheView()
    {
        _play.Load("Forest01");
        _play.Seconds(3f);
        // The lamps sit 19 and 21 units from the kid and the rocks 39 and 41 units from the
        // camera's centre, one on each side of the 20 and 40 unit limits.
        Light near = Lamp(new Vector3(0f, 0f, 19f)), far = Lamp(new Vector3(0f, 0f, 21f));
        GameObject inView = Rock(new Vector3(0f, 0f, 39f)), outOfView = Rock(new Vector3(0f, 0f, 41f));
        _play.Frames(1);
        // Layer culling takes effect after one frame: the near rock stays on its lit layer 9 and
        // the far one moves to its unlit layer 20.
        Assert.Equal(9, inView.layer);
        Assert.Equal(20, outOfView.layer);
        // Light culling needs more than a second before the far lamp is switched off.
        _play.Seconds(1.1f);
        Assert.True(near.enabled);
        Assert.False(far.enabled);
    }

    static Light Lamp(Vector3 fromKid)
    {
        Light l = new GameObject("Lamp").AddComponent<Light>();
        l.transform.position = Kid.instance.transform.position + fromKid;
        l.gameObject.AddComponent<LightCull>();
        return l;
    }

    static GameObject Rock(Vector3 fromView)
    {
        GameObject rock = new GameObject("Rock");
        // The rock starts on the lit layer, so only the far rock has a layer change to show.
        rock.layer = 9;
        rock.transform.position = TBCameraRig.instance.GetTBCenter().position + fromView;
        ObjectLayerCull cull = rock.AddComponent<ObjectLayerCull>();
        cull.litLayer = new SingleUnityLayer();
        cull.litLayer.Set(9);
        cull.unlitLayer = new SingleUnityLayer();
        cull.unlitLayer.Set(20);
        return rock;
    }

    [Fact]
    public void AVertexColourLightLightsTheReceiversItReaches()
    {
        _play.Load("Forest01");
        GameObject rock = new GameObject("MossyRock");
        // The mesh has two vertices 10 units apart, and the firefly starts 10 units from the first
        // of them.
        Mesh mesh = new Mesh { vertices = new[] { Vector3.zero, new Vector3(10f, 0f, 0f) } };
        rock.AddComponent<MeshFilter>().sharedMesh = mesh;
        rock.AddComponent<VertexColorChanger>();
        rock.AddComponent<VertexColorLightReceiver>();
        VertexColorLight firefly = new GameObject("Firefly").AddComponent<VertexColorLight>();
        firefly.lightColor = Color.yellow;
        firefly.transform.position = new Vector3(0f, 0f, 10f);
        _play.Frames(1);
        // The mesh is fetched once, and the same instance is read after later frames, so the
        // colour changes appear to be written to this one mesh.
        Mesh lit = rock.GetComponent<MeshFilter>().mesh;

        firefly.transform.position = new Vector3(0f, 1f, 0f);
        _play.Frames(1);
        // With the firefly one unit above vertex 0, that vertex is tinted most of the way toward
        // yellow, by a factor of 1 − 1/25. Vertex 1, about 10 units away, stays white.
        Assert.Equal(Color.Lerp(Color.white, Color.yellow, 1f - 1f / 25f), lit.colors[0]);
        Assert.Equal(Color.white, lit.colors[1]);

        firefly.transform.position = new Vector3(0f, 0f, 10f);
        _play.Frames(1);
        // Once the light moves out of reach, vertex 0 goes back to white.
        Assert.Equal(Color.white, lit.colors[0]);
    }

    [Fact]
    public void TheSkyboxFollowsTheCameraAndSpinsItsLayers()
    {
        _play.Load("Forest01");
        _play.Seconds(3f);
        SkyboxContainer sky = SkyboxContainer.instance;
        Assert.Same(ThirdPersonFollowCamera.instance.transform, sky.transform.parent);
        Assert.Equal(new Vector3(0f, 5f, 0f), sky.transform.localPosition);
        // A turn per layer duration (120 s, 240 s), eased as DOTween eases by default (OutQuad).
        Assert.Equal(360f * (1f - 0.975f * 0.975f), sky.skyboxLayers[0].layerContainer.localEulerAngles.y, 1);
        // Three seconds is 0.025 of the first layer's 120 seconds and 0.0125 of the second's 240
        // seconds, so the eased fractions are 1 − 0.975² and 1 − 0.9875².
        Assert.Equal(360f * (1f - 0.9875f * 0.9875f), sky.skyboxLayers[1].layerContainer.localEulerAngles.y, 1);
        Assert.True(sky.ambientParticles.isPlaying);
        Assert.Same(TBCameraRig.instance.transform, sky.ambientParticles.transform.parent);
        Assert.Equal(CameraClearFlags.Depth, TBCameraRig.instance.clearFlags);
    }

    [Fact]
    public void PooledParticlesRunOnRealTimeWhileTheGameIsPaused()
    {
        _play.Load("Forest01");
        _play.Seconds(3f);
        // The back command pauses the game, with the time scale at zero.
        Commands.Run("back");
        Assert.Equal(0f, Time.timeScale);
        ParticleSystem vfx = PoolBoss.SpawnInPool("VFX_HandleLocked", Vector3.zero, Quaternion.identity).GetComponent<ParticleSystem>();
        _play.Seconds(0.5f);
        // The effect's time still moves forward by about 0.5 seconds while paused, so it runs on
        // real time. By 1.1 seconds it has gone back to the pool.
        Assert.Equal(0.5f, vfx.time, 1);
        _play.Seconds(0.6f);
        Assert.False(vfx.gameObject.activeSelf);
    }

    [Fact]
    public void AnNPCsSoundGroupsAskedForTwiceAreCreatedOnce()
    {
        _play.Load("Forest01");
        _play.Frames(1);
        Assert.Equal(1, Count("DogSounds(Clone)"));
        // Asking a second time for the groups of an NPC already in the level leaves the single
        // clone in place.
        SoundGroupManager.instance.AddNPCGroups(NPCType.Dog);
        Assert.Equal(1, Count("DogSounds(Clone)"));
    }

    [Fact]
    public void SelectingACameraPointMovesTheCameraThereAndPlacesTheMarker()
    {
        CameraPoint[] points = new CameraPoint[2];
        // This BuildScene replaces the one Play set up and builds a bare scene. It holds a camera
        // rig with a reticle, a linear destination mover and two camera points, each with a
        // collider and a renderer, at z 10 and z 20.
        Engine.BuildScene = scene =>
        {
            TBCameraRig rig = Scenes.CameraRig();
            Scenes.MasterAudioObject();
            rig.GetComponentInChildren<Camera>().gameObject.AddComponent<TBReticle>();
            MoveToDestinationCamera mover = rig.gameObject.AddComponent<MoveToDestinationCamera>();
            mover.movementCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            new GameObject("CameraPointManager").AddComponent<CameraPointManager>();
            for (int i = 0; i < 2; i++)
            {
                GameObject p = new GameObject("CameraPoint" + i);
                p.transform.position = new Vector3(0f, 0f, 10f * (i + 1));
                p.AddComponent<BoxCollider>();
                p.AddComponent<MeshRenderer>();
                points[i] = p.AddComponent<CameraPoint>();
            }
        };
        _play.Load("Clearing");
        Transform rigT = TBCameraRig.instance.transform;
        Commands.Run("click");
        Commands.Run("release");
        // Single requires exactly one active marker. After the click it is placed at the first
        // point, and that point's renderer and collider are switched off while it is the
        // destination.
        Transform marker = UnityEngine.Object.FindObjectsOfType<Transform>().Single(t => t.name == "CameraDestinationMarker" && t.gameObject.activeInHierarchy);
        Assert.Equal(new Vector3(0f, 0f, 10f), marker.position);
        Assert.False(points[0].GetComponent<MeshRenderer>().enabled);
        Assert.False(points[0].GetComponent<Collider>().enabled);

        _play.Seconds(3f);
        // The rig ends 5 units above the chosen point, and the marker hides once the camera gets
        // there.
        Assert.Equal(new Vector3(0f, 5f, 10f), rigT.position);
        Assert.False(marker.gameObject.activeSelf);

        // From there the view looks down onto the second point; selecting it shows the first again.
        TBCameraRig.instance.GetTBCenter().LookAt(points[1].transform);
        Commands.Run("click");
        Commands.Run("release");
        // Choosing the second point turns the first point's renderer back on, switches off the
        // second point's collider and moves the marker to z 20.
        Assert.True(points[0].GetComponent<MeshRenderer>().enabled);
        Assert.False(points[1].GetComponent<Collider>().enabled);
        Assert.True(marker.gameObject.activeSelf);
        Assert.Equal(new Vector3(0f, 0f, 20f), marker.position);
    }
}
