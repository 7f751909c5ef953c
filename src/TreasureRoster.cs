/*
 * A ScriptableObject asset, loaded lazily from Resources under "TreasureRoster", assigns a
 * treasure type to each scene. A static dictionary maps each treasure type to the name of a
 * Resources prefab. LoadTreasureForScene finds the scene's treasure in the asset's entries and
 * resolves its prefab name. It then loads and instantiates the TreasureModel and initialises it at
 * the requested resolution. The dictionary is built once, on first access to instance or on the
 * first name lookup, and is shared statically.
 */
using System.Collections.Generic;
using PrineVia;
using UnityEngine;
using DarkTonic.MasterAudio;

public class TreasureRoster : ScriptableObject
{
    public enum TreasureType
    {
        /// <summary>
        /// Sentinel for "no treasure assigned"; it has no prefab name in the dictionary.
        /// </summary>
        None,
        GameKid,
        SparklePen,
        FloppyArmMan,
        Robot,
        TennisRacket,
        SoccerBall,
        CellPhone,
        CassetteTape,
        VHSTape,
        SockPuppet,
        LaserGun,
        MagnifyingGlass,
        GameController,
        TeddyBear,
        DumpTruck
    }

    /// <summary>
    /// One scene-to-treasure row, edited in the asset.
    /// </summary>
    [System.Serializable]
    public class TreasurePairs
    {
        public SceneLookup.ImaginaryFriendScene targetScene;
        public TreasureType treasure;
    }

    static Dictionary<TreasureType, string> treasurePaths = null;
    public TreasurePairs[] entry;

    private static TreasureRoster _instance;

    public static TreasureRoster instance
    {
        get
        {
            // Unity's bool check treats a destroyed asset as missing, so it is loaded again.
            if (!_instance)
            {
                _instance = Resources.Load<TreasureRoster>("TreasureRoster");
                CreateTreasurePaths();
            }


            return _instance;
        }
    }

    public static void CreateTreasurePaths()
    {
        // This guard makes repeated calls harmless; without it, a second call would Add duplicate
        // keys and throw.
        if (treasurePaths != null)
        {
            return;
        }

        treasurePaths = new Dictionary<TreasureType, string>();

        //dictionary is set up to map treasure to filename. 
        //If you add to the enum, please add to a dictionary, too...
        treasurePaths.Add(TreasureType.GameKid, "uni-collectible-handheldGameKid-pfb");
        treasurePaths.Add(TreasureType.SparklePen, "uni-collectible-sparklePen-pfb");
        treasurePaths.Add(TreasureType.FloppyArmMan, "uni-collectible-floppyArmMan-pfb");
        treasurePaths.Add(TreasureType.Robot, "uni-collectible-toyRobot-pfb");
        treasurePaths.Add(TreasureType.TennisRacket, "uni-collectible-tennisRacket-pfb");
        treasurePaths.Add(TreasureType.SoccerBall, "uni-collectible-soccerBall-pfb");
        treasurePaths.Add(TreasureType.CellPhone, "uni-collectible-cellPhone-pfb");
        treasurePaths.Add(TreasureType.CassetteTape, "uni-collectible-cassetteTape-pfb");
        treasurePaths.Add(TreasureType.VHSTape, "uni-collectible-vhsTape-pfb");
        treasurePaths.Add(TreasureType.SockPuppet, "uni-collectible-sockPuppet-pfb");
        treasurePaths.Add(TreasureType.LaserGun, "uni-collectible-laserGun-pfb");
        treasurePaths.Add(TreasureType.MagnifyingGlass, "uni-collectible-magnifyingGlass-pfb");
        treasurePaths.Add(TreasureType.GameController, "uni-collectible-gameController-pfb");
        treasurePaths.Add(TreasureType.TeddyBear, "uni-collectible-teddyBear-pfb");
        treasurePaths.Add(TreasureType.DumpTruck, "uni-collectible-dumpTruck-pfb");
    }

    public static TreasureModel LoadTreasure(TreasureType treasure, bool hiRes)
    {
        // An unknown type resolves to a placeholder name, which loads nothing and takes the error
        // path below.
        var retVal = Resources.Load<TreasureModel>(GetTreasureName(treasure));

        if (retVal)
        {
            // The prefab itself is instantiated, so Initialize runs on the new copy and not on the
            // loaded asset.
            retVal = Object.Instantiate(retVal);
            retVal.Initialize(hiRes);

            return retVal;
        }

        Debug.LogError("Failed to load treaure " + treasure);

        return null;
    }

    static string GetTreasureName(TreasureType treasure)
    {
        string retVal;
        CreateTreasurePaths();

        if (treasurePaths.TryGetValue(treasure, out retVal))
        {
            return retVal;
        }

        Debug.LogError("Filename for TreasureType " + treasure + " was not found in the dictionary! Check TreasureRoster.cs to see if it's set up.");
        // Placeholder name that no prefab is expected to match, so LoadTreasure logs an error and
        // returns null.
        return "OhNoWhatHappened";
    }

    public static TreasureModel LoadTreasureForScene(SceneLookup.ImaginaryFriendScene scene, bool hiRes)
    {
        var treasure = TreasureType.None;

        // The loop never breaks, so the last matching entry wins: entries A→Robot then A→TeddyBear
        // give TeddyBear.
        for (int i = 0; i < instance.entry.Length; i++)
        {
            if (instance.entry[i].targetScene == scene)
            {
                treasure = instance.entry[i].treasure;
            }
        }

        // A scene with no entry, or one set to None, logs an error and yields null.
        if (treasure == TreasureType.None)
        {
            Debug.LogError("Attempted to load treasure but no treasure is assigned in TreasureRoster for scene " + scene);
            return null;
        }

        return LoadTreasure(treasure, hiRes);
    }

    /// <summary>
    /// Returns the asset's own array, so changes made by callers alter the roster.
    /// </summary>
    public static TreasurePairs[] GetTreasurePairs()
    {
        return instance.entry;
    }
}
