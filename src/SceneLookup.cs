using System.Collections.Generic;

/// <summary>
/// The game's scenes, the save record kept per playable level, and the scene file of each.
/// </summary>
public static class SceneLookup
{
    /// <summary>
    /// None (0) means "no level": it is SaveData.lastLevelCompleted before any level is done. The
    /// playable levels follow in play order, five in the Forest, four in the Caves, four in the
    /// Junkyard.
    /// </summary>
    public enum ImaginaryFriendScene
    {
        None = 0,
        WorldMap,
        Forest01,
        Forest02,
        Forest03,
        Forest04,
        Forest05,
        Caves01,
        Caves02,
        Caves03,
        Caves04,
        Junkyard01,
        Junkyard02,
        Junkyard03,
        Junkyard04
    }

    [System.Serializable]
    public class SceneSaveData
    {
        public ImaginaryFriendScene scene;
        /// <summary>
        /// Prefix of the level's analytics events and its display-name term.
        /// </summary>
        public string sceneNameToken;
        public bool isLocked;
        public bool isComplete;
        public bool treasureCollected;
    }

    /// <summary>
    /// Playable levels in play order; save files are matched to it by index, so it only grows at
    /// the end.
    /// </summary>
    private static readonly ImaginaryFriendScene[] _playableLevels =
    {
        ImaginaryFriendScene.Forest01, ImaginaryFriendScene.Forest02, ImaginaryFriendScene.Forest03,
        ImaginaryFriendScene.Forest04, ImaginaryFriendScene.Forest05,
        ImaginaryFriendScene.Caves01, ImaginaryFriendScene.Caves02, ImaginaryFriendScene.Caves03,
        ImaginaryFriendScene.Caves04,
        ImaginaryFriendScene.Junkyard01, ImaginaryFriendScene.Junkyard02, ImaginaryFriendScene.Junkyard03,
        ImaginaryFriendScene.Junkyard04
    };

    /// <summary>
    /// A fresh record per playable level; only the first level starts unlocked.
    /// </summary>
    public static List<SceneSaveData> NewSceneSaveDataList()
    {
        List<SceneSaveData> list = new List<SceneSaveData>();
        for (int i = 0; i < _playableLevels.Length; i++)
        {
            list.Add(new SceneSaveData
            {
                scene = _playableLevels[i],
                sceneNameToken = _playableLevels[i].ToString(),
                isLocked = i > 0
            });
        }
        return list;
    }

    /// <summary>
    /// Scene files are named after the scene value.
    /// </summary>
    public static string GetSceneFilename(ImaginaryFriendScene scene)
    {
        return scene.ToString();
    }
}
