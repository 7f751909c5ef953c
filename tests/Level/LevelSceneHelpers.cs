// Stands in for the scene-helper part of a level scene file: the level's ambience, the environment
// sound groups and pooling groups of the GameManagers it brings, the music, a lamp that culls by
// distance and the skybox.
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using PrineVia;
using UnityEngine;

public static partial class LevelScene
{
    static partial void BuildSceneHelpers()
    {
        LevelDefinitions level = Object.FindObjectOfType<LevelDefinitions>();
        level.ambianceTrack = level.environmentType == EnvironmentType.Cave ? LevelDefinitions.AmbianceTracks.Cave
            : level.environmentType == EnvironmentType.Junkyard ? LevelDefinitions.AmbianceTracks.Junkyard : LevelDefinitions.AmbianceTracks.ForestWind;
        new GameObject("AmbientSoundController").AddComponent<AmbientSoundController>();

        // The GameManagers this scene brings (a later level's copy removes itself). Its prefabs are
        // assets, so they live under it, inactive, and last as long as it does.
        SoundGroupManager sounds = System.Array.Find(Object.FindObjectsOfType<SoundGroupManager>(), s => s != SoundGroupManager.instance);
        Transform assets = Child(sounds.gameObject, "Assets", Vector3.zero);
        assets.gameObject.SetActive(false);
        PoolingManager pools = sounds.GetComponent<PoolingManager>();
        pools.globalPoolingGroups.Add(PoolingGroup(assets, "VFX_Reticle_Kid_Nav_Loop", "VFX_HandleLocked"));
        foreach (EnvironmentType e in System.Enum.GetValues(typeof(EnvironmentType)))
        {
            DynamicSoundGroupCreator group = Child(assets.gameObject, e + "Sounds", Vector3.zero).gameObject.AddComponent<DynamicSoundGroupCreator>();
            sounds.environmentSoundGroups.Add(new SoundGroupManager.EnvironmentSoundGroup { environment = e, soundGroups = new List<DynamicSoundGroupCreator> { group } });
            pools.environmentGroups.Add(new PoolingManager.EnvironmentGroups { environment = e, groups = new List<TBPoolingGroup> { PoolingGroup(assets, e + "-Landing-VFX") } });
        }

        GameObject music = new GameObject("MasterPlaylistController");
        music.AddComponent<PlaylistController>();
        music.AddComponent<MusicManager>().levelPlaylist = level.environmentType + "Music";

        GameObject lamp = new GameObject("Lamp");
        lamp.transform.position = new Vector3(3f, 3f, 10f);
        lamp.AddComponent<Light>().intensity = 1.5f;
        lamp.AddComponent<LightCull>();

        GameObject sky = new GameObject("Skybox");
        SkyboxContainer skybox = sky.AddComponent<SkyboxContainer>();
        skybox.hasSkysphere = true;
        skybox.skyboxLayers = new[] { SkyLayer(sky, "Clouds", 120f), SkyLayer(sky, "Mountains", 240f) };
        skybox.ambientParticles = Child(sky, "AmbientParticles", Vector3.zero).gameObject.AddComponent<ParticleSystem>();
    }

    /// <summary>A pooling group of one-shot particle effects, each despawned after a second.</summary>
    static TBPoolingGroup PoolingGroup(Transform assets, params string[] items)
    {
        TBPoolingGroup group = ScriptableObject.CreateInstance<TBPoolingGroup>();
        foreach (string item in items)
        {
            GameObject vfx = Child(assets.gameObject, item, Vector3.zero).gameObject;
            vfx.AddComponent<ParticleSystem>();
            vfx.AddComponent<TimedDespawner>().LifeSeconds = 1f;
            vfx.AddComponent<ParticlesUnscaledTime>();
            group.poolItems.Add(new PoolBossItem { prefabTransform = vfx.transform, instancesToPreload = 2 });
        }
        return group;
    }

    static SkyboxContainer.SkyboxLayer SkyLayer(GameObject sky, string name, float seconds)
    {
        Transform layer = Child(sky, name, Vector3.zero);
        layer.gameObject.AddComponent<MeshRenderer>();
        return new SkyboxContainer.SkyboxLayer { layerContainer = layer, rotationDuration = seconds };
    }
}
