/*
 * Serializable record of one save slot: whether it is used, player setup, per-scene data,
 * progress, play times and treasure completion.
 */
using System.Collections.Generic;

[System.Serializable]
public class SaveData
{
    public bool slotInUse = false;
    public KidType kidType;
    public bool rightHanded = true;
    public List<SceneLookup.SceneSaveData> sceneSaveDataList;
    public SceneLookup.ImaginaryFriendScene  lastLevelCompleted;
    public float criticalPathPlayTime = 0;
    public float totalPlayTime = 0;
    public bool collectedAllTreasures = false;
}
