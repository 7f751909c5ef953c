using System;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the host's part for a test: a fresh engine, a fresh data folder as the working
/// directory, frames stepped at the host's rate, controller input set between frames.
/// </summary>
public class Play : IDisposable
{
    readonly string _home = Directory.GetCurrentDirectory();
    readonly string _resources = Engine.ResourcesPath;
    public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    public Play()
    {
        Engine.Reset();
        Directory.CreateDirectory(DataFolder);
        Directory.SetCurrentDirectory(DataFolder);
        // The host builds the menu and the world map; the test plays a level scene's part.
        Engine.BuildScene = scene =>
        {
            Scenes.Build(scene);
            if (scene != Scenes.FirstScene && scene != "WorldMap") LevelScene.Build(scene);
        };
    }

    /// <summary>Loads the scene as the game does and runs the frame that builds it.</summary>
    public void Load(string scene)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
        Engine.Step(Program.FrameTime);
    }

    public void Seconds(float seconds) { Commands.Frames(Commands.Seconds(seconds)); }

    public void Frames(int count) { Commands.Frames(count); }

    public string DataFile(string name) { return Path.Combine(DataFolder, name); }

    public void Dispose()
    {
        Engine.Reset();
        Engine.ResourcesPath = _resources;
        Directory.SetCurrentDirectory(_home);
        try { Directory.Delete(DataFolder, true); } catch (IOException) { }
    }
}
