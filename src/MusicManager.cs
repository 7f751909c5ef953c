using PrineVia;
using UnityEngine;

/// <summary>
/// Holds the scene's music playlist and starts it through TBAudioManager when the level asks.
/// </summary>
public class MusicManager : MonoBehaviour
{
    public static MusicManager instance;

    public string levelPlaylist;

    void Awake()
    {
        instance = this;
    }

    public void StartLevelMusic()
    {
        TBAudioManager.instance.SetPlaylist(levelPlaylist);
    }
}
