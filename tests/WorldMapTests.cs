using System;
using System.Collections.Generic;
using System.IO;
using PrineVia;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using Scene = SceneLookup.ImaginaryFriendScene;

public class WorldMapTests
{
    /// <summary>Chooses save slot 0 as the menu does, completes the given levels in it and saves.</summary>
    static void Continue(params Scene[] complete)
    {
        GameObject go = new GameObject("SessionManager");
        go.AddComponent<SessionManager>();
        go.AddComponent<SaveManager>();
        SessionManager.instance.InitializeFromSlot(0);
        SessionManager.instance.SetKidType(KidType.Girl);
        foreach (Scene level in complete) SessionManager.instance.SetLevelComplete(level);
        SessionManager.instance.SaveSessionData();
    }

    [Fact]
    public void Scratch()
    {
        using Play play = new Play();
        Continue(Scene.Forest01);
        play.Load("WorldMap");
        play.Seconds(1);
        Commands.Run("tree");
        Commands.Run("aim -12 0");
        play.Seconds(1);
        WorldMapLevelInfo info = WorldMapLevelInfo.instance;
        Console.WriteLine(info.levelName.text + " " + info.levelNumber.text + " " + info.transform.localScale);
    }
}
