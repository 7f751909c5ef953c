using UnityEngine;

/// <summary>
/// Holds the preset managers (sound groups, pooling) for the whole run: the first copy persists
/// across scene loads and a copy brought by a later scene removes itself.
/// </summary>
public class GameManagers : MonoBehaviour
{
    public static GameManagers instance;

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Menu scenes (main menu, world map) are the ones without a LevelDefinitions.
    /// </summary>
    public bool IsMenuScene()
    {
        return FindObjectOfType<LevelDefinitions>() == null;
    }
}
