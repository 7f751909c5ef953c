/*
 * Exercises the world map and the level end by writing a save into slot 0 before loading the map,
 * then aiming and clicking through console commands. Continue creates the session and save
 * managers, records the given levels as complete and saves. OpenMap then opens the map on that
 * progress, and Node searches each map of the controller for a level's button. The checks read
 * lock state, the level info panel, the active world, the active scene and the saved JSON file.
 * Callers dispose the Play that OpenMap returns.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Scene = SceneLookup.ImaginaryFriendScene;

/// <summary>The world map and the level end.</summary>
public class WorldMapTests
{
    /// <summary>Chooses save slot 0 as the menu does (a girl's save), completes the given levels in it and saves.</summary>
    static void Continue(params Scene[] complete)
    {
        GameObject go = new GameObject("SessionManager");
        go.AddComponent<SessionManager>();
        go.AddComponent<SaveManager>();
        SessionManager.instance.InitializeFromSlot(0);
        SessionManager.instance.SetKidType(KidType.Girl);
        // With no levels given, nothing is marked complete, but the girl's save is still written.
        foreach (Scene level in complete) SessionManager.instance.SetLevelComplete(level);
        SessionManager.instance.SaveSessionData();
    }

    static Play OpenMap(params Scene[] complete)
    {
        Play play = new Play();
        // The save is written before the map loads, so the map opens on that progress.
        Continue(complete);
        play.Load("WorldMap");
        play.Seconds(0.5f);
        return play;
    }

    /// <summary>
    /// Returns the first button found across the maps, or null if no map has one for the level.
    /// </summary>
    static WorldMapLevelButton Node(Scene level)
    {
        foreach (WorldMapMap map in Object.FindObjectOfType<WorldMapController>().maps)
            if (map.GetButton(level) != null) return map.GetButton(level);
        return null;
    }

    static void Point(Play play, int world, int level)
    {
        // NodeYaws is indexed by world, then level, both from zero, so (0, 1) is node 1-2; the
        // pitch is 0.
        Commands.Run("aim " + WorldMapScene.NodeYaws[world][level] + " 0");
        // Waits 0.6 seconds so the info panel can show the node that is now under the pointer.
        play.Seconds(0.6f);
    }

    static void Click(Play play)
    {
        Commands.Run("click");
        // Press and release run back to back, with no frame stepped between them.
        Commands.Run("release");
    }

    static WorldMapController.World ActiveWorld()
    {
        return Object.FindObjectOfType<WorldMapController>().GetActiveMapWorld();
    }

    [Fact]
    public void ContinuingOpensTheForestAndAnUnlockedLevelLoads()
    {
        using Play play = OpenMap(Scene.Forest01);
        // The treasure is marked on the live session after the map has opened, and node 1-1 still
        // shows its check mark.
        SessionManager.instance.SetTreasureCollected(Scene.Forest01);

        Assert.Equal(WorldMapController.World.Forest, ActiveWorld());
        // Entry 0 of the saved list is Forest01, completed through Continue.
        Assert.True(SessionManager.instance.GetSessionData().sceneSaveDataList[0].isComplete);
        Assert.False(Node(Scene.Forest02).IsLocked());
        Assert.True(Node(Scene.Forest03).IsLocked());

        Point(play, 0, 0);
        WorldMapLevelInfo info = WorldMapLevelInfo.instance;
        Assert.Equal(new[] { "The Edge of the Woods", "1-1" }, new[] { info.levelName.text, info.levelNumber.text });
        Assert.True(info.treasureCheck.enabled);
        // The info panel must sit at full scale while a node is pointed at.
        Assert.Equal(Vector3.one, info.transform.localScale);

        Point(play, 0, 1);
        Assert.Equal(new[] { "Mossy Bridge", "1-2" }, new[] { info.levelName.text, info.levelNumber.text });
        Assert.False(info.treasureCheck.enabled);
        Click(play);
        play.Seconds(0.6f);
        Assert.Equal("Forest02", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void PassingOverALevelDuringItsHideLeavesTheNextShowWhole()
    {
        using Play play = OpenMap(Scene.Forest01);
        Point(play, 0, 0);
        // The same command Point used for node 1-1, reused to come back onto the node.
        string node = "aim " + WorldMapScene.NodeYaws[0][0] + " 0";
        // Off, on and off again within the 0.25 s hide, then back on once it is over.
        foreach ((string aim, int frames) in new[] { ("aim 0 60", 4), (node, 4), ("aim 0 60", 14), (node, 60) })
        {
            Commands.Run(aim);
            play.Frames(frames);
        }
        Transform highlight = WorldMapLevelInfo.instance.mapNodeHighlight.transform;
        // The highlight's rotation is captured so the test can show that it is still turning half
        // a second later.
        Vector3 angles = highlight.localEulerAngles;
        play.Seconds(0.5f);
        Assert.Equal(Vector3.one, WorldMapLevelInfo.instance.transform.localScale);
        Assert.NotEqual(angles, highlight.localEulerAngles);
    }

    [Fact]
    public void ASecondLevelChosenDuringTheFadeIsIgnored()
    {
        using Play play = OpenMap(Scene.Forest01);
        Point(play, 0, 0);
        Click(play);
        // Within three frames of clicking 1-1, the pointer moves to 1-2 and clicks again.
        Commands.Run("aim " + WorldMapScene.NodeYaws[0][1] + " 0");
        play.Frames(3);
        Click(play);
        play.Seconds(2f);
        // After two seconds the first choice, Forest01, has loaded and the second click has had no
        // effect.
        Assert.Equal("Forest01", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ALockedLevelFlashesAndLoadsNothing()
    {
        using Play play = OpenMap(Scene.Forest01);
        // Node (0, 2) is Forest03, which stays locked while only Forest01 is complete.
        Point(play, 0, 2);
        Click(play);
        play.Frames(6);
        Image background = Node(Scene.Forest03).GetComponent<Image>();
        // Six frames after the click the node's background is red: a red channel above 0.2 and a
        // green channel under 0.01.
        Assert.True(background.color.r > 0.2f && background.color.g < 0.01f);
        play.Seconds(1f);
        // The flash has faded to alpha 0 within a second, and the map scene is still active.
        Assert.Equal(0f, background.color.a, 3);
        Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SwipingChangesWorldOnlyWhenTheNextWorldIsOpen()
    {
        using (Play play = OpenMap(Scene.Forest01))
        {
            // A pitch of -10 puts the pointer on the map, yet with only Forest01 done the Caves
            // stay closed and there is no NextButton.
            Commands.Run("aim 0 -10");
            Commands.Run("swipe left");
            play.Seconds(1f);
            Assert.Equal(WorldMapController.World.Forest, ActiveWorld());
            Assert.Null(GameObject.Find("NextButton"));
        }
        // All five Forest levels are complete, so the Caves are open.
        using (Play play = OpenMap(Scene.Forest01, Scene.Forest02, Scene.Forest03, Scene.Forest04, Scene.Forest05))
        {
            // A swipe counts only while the pointer is on the map.
            Commands.Run("aim 0 60");
            Commands.Run("swipe left");
            play.Seconds(1f);
            Assert.Equal(WorldMapController.World.Forest, ActiveWorld());
            Commands.Run("aim 0 -10");
            Commands.Run("swipe left");
            play.Seconds(1f);
            Assert.Equal(WorldMapController.World.Caves, ActiveWorld());
            Assert.False(Node(Scene.Caves01).IsLocked());
            Commands.Run("swipe right");
            play.Seconds(1f);
            Assert.Equal(WorldMapController.World.Forest, ActiveWorld());
            // NextButton switches world just as a left swipe does.
            Commands.Run("select NextButton");
            play.Seconds(1f);
            Assert.Equal(WorldMapController.World.Caves, ActiveWorld());
        }
    }

    [Fact]
    public void ReachingTheLevelEndCompletesTheLevelAndReturnsToTheMap()
    {
        using Play play = OpenMap(Scene.Forest01);
        Point(play, 0, 1);
        Click(play);
        play.Seconds(1f);
        Assert.Equal(Scene.Forest02, LevelDefinitions.instance.levelID);

        // Placing the kid at the level end's x and z, at height 0, is enough to finish the level.
        Kid.instance.transform.position = new Vector3(LevelEnd.Position.x, 0f, LevelEnd.Position.z);
        play.Frames(2);
        // Two frames later the slot 0 file on disk already holds the completion, which is read
        // back through JsonUtility.
        string saved = File.ReadAllText(play.DataFile("SaveData_Slot0.json"));
        SaveData data = JsonUtility.FromJson<SaveData>(saved);
        // Entry 1 of the saved list is Forest02.
        Assert.True(data.sceneSaveDataList[1].isComplete);
        Assert.Equal(Scene.Forest02, data.lastLevelCompleted);
        // 1.6 seconds later the map is back, with exactly one more node unlocked: Forest03, but
        // not Forest04.
        play.Seconds(1.6f);
        Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);
        Assert.False(Node(Scene.Forest03).IsLocked());
        Assert.True(Node(Scene.Forest04).IsLocked());
    }

    [Fact]
    public void AStoryPanelForTheOtherKidRemovesItself()
    {
        using Play play = new Play();
        // The girl's save with no levels complete is enough for the level to remove the boy's
        // story panel.
        Continue();
        play.Load("Forest01");
        play.Frames(2);
        Assert.Null(GameObject.Find("StoryPanel_Boy"));
        Assert.NotNull(GameObject.Find("StoryPanel_Girl"));
    }

    [Fact]
    public void UnlockingFollowsPlayOrderAcrossWorldsAndOpensTheirMaps()
    {
        Scene[] all = { Scene.Forest01, Scene.Forest02, Scene.Forest03, Scene.Forest04, Scene.Forest05,
            Scene.Caves01, Scene.Caves02, Scene.Caves03, Scene.Caves04 };
        // The range [..5] takes the five Forest levels, which opens Caves01 and nothing beyond it.
        using (Play play = OpenMap(all[..5]))
        {
            Assert.False(Node(Scene.Caves01).IsLocked());
            Assert.True(Node(Scene.Caves02).IsLocked());
            Assert.True(Node(Scene.Junkyard01).IsLocked());
            Assert.Equal(WorldMapController.World.Forest, ActiveWorld());
            Assert.NotNull(GameObject.Find("NextButton"));
        }
        // The map opens on the world of the last completed level; from the Caves the Junkyard is reachable.
        using (Play play = OpenMap(all))
        {
            Assert.Equal(WorldMapController.World.Caves, ActiveWorld());
            // Level IDs are world-dash-level numbers, so Caves04 is 2-4.
            Assert.Equal("2-4", Node(Scene.Caves04).GetID());
            Commands.Run("select NextButton");
            play.Seconds(1f);
            Assert.Equal(WorldMapController.World.Junkyard, ActiveWorld());
            // The Junkyard is the last world reachable here, so it has no NextButton.
            Assert.Null(GameObject.Find("NextButton"));
        }
    }
}
