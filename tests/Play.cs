using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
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

    // Static fields outlive Engine.Reset: a game paused, a handler left on a static event or a cached
    // setting would reach the next test. A new player process starts with the game's and the plugins'
    // statics as their initializers set them, so each test does: the values are read before any test
    // runs, and each Play puts them back (a collection that started empty is emptied).
    static readonly List<(FieldInfo field, object value, bool empty)> s_Statics = new List<(FieldInfo, object, bool)>();

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void ReadStatics()
    {
        foreach (Assembly assembly in new[] { typeof(Kid).Assembly, typeof(DG.Tweening.DOTween).Assembly })
            foreach (Type type in assembly.GetTypes())
                if (!type.ContainsGenericParameters)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!field.IsLiteral)
                        {
                            object value = field.GetValue(null);
                            s_Statics.Add((field, value, value is ICollection c && !(value is Array) && c.Count == 0));
                        }
    }

    static void ResetStatics()
    {
        foreach (var (field, value, empty) in s_Statics)
        {
            if (!field.IsInitOnly) field.SetValue(null, value);
            if (empty) value.GetType().GetMethod("Clear", Type.EmptyTypes).Invoke(value, null);
        }
    }

    public Play()
    {
        Engine.Reset();
        ResetStatics();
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
