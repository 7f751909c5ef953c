using UnityEngine;

/// <summary>
/// One per level scene: which level this is and its environment. Last Awake wins the instance.
/// It starts its ambience at once (cinematics stop it in their Start) and pools its environment.
/// </summary>
public class LevelDefinitions : MonoBehaviour
{
    public enum AmbianceTracks
    {
        ForestWind,
        Cave,
        Junkyard,
        PreStorm,
        Storm
    }

    public static LevelDefinitions instance;

    public SceneLookup.ImaginaryFriendScene levelID = SceneLookup.ImaginaryFriendScene.None;
    public EnvironmentType environmentType = EnvironmentType.Forest;
    public AmbianceTracks ambianceTrack = AmbianceTracks.ForestWind;

    void Awake()
    {
        instance = this;
        AmbientSoundController ambience = FindObjectOfType<AmbientSoundController>();
        if (ambience != null)
        {
            ambience.SetupAmbienceTracks(ambianceTrack);
        }
    }

    void Start()
    {
        if (PoolingManager.instance != null)
        {
            PoolingManager.instance.AddEnvironmentGroup(environmentType);
        }
    }
}
