using System;
using System.Collections.Generic;
using System.Globalization;
using PrineVia;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Issue 8: the objects the player grabs in the level (host/LevelGrabObjects.cs), played with the
/// controller: aim at a handle, click, move the aim, release.
/// </summary>
public class GrabTests
{
    readonly List<string> _log = new List<string>();

    Play Level()
    {
        Play play = new Play();
        Application.logMessageReceived += (m, s, t) => _log.Add(t == LogType.Exception ? m + s : m);
        play.Load("Forest01");
        play.Seconds(2.5f);
        return play;
    }

    /// <summary>Points the controller at a world point; the arm model moves the ray's origin with the aim, so twice.</summary>
    static void Aim(Vector3 target)
    {
        for (int i = 0; i < 2; i++)
        {
            Vector3 d = Quaternion.Inverse(TBCameraRig.instance.transform.rotation) * (target - PlayerInput.instance.transform.position);
            float yaw = Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg;
            float pitch = Mathf.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg;
            Commands.Run(string.Format(CultureInfo.InvariantCulture, "aim {0} {1}", yaw, pitch));
        }
    }

    static Vector3 HandleOf(PlayerInteractiveObject o) { return o.GetComponentInChildren<Handle>().transform.position; }

    /// <summary>Aims at the object's handle and presses the click button.</summary>
    static void Grab(Play play, PlayerInteractiveObject o)
    {
        Aim(HandleOf(o));
        play.Frames(2);
        Commands.Run("click");
        play.Frames(2);
    }

    /// <summary>Moves the aim to handle + offset and holds it there.</summary>
    static void Drag(Play play, Vector3 handleStart, Vector3 offset, float seconds)
    {
        Aim(handleStart + offset);
        play.Seconds(seconds);
    }

    int Count(string line) { return _log.FindAll(l => l == line).Count; }

    [Fact]
    public void Probe()
    {
        using Play play = Level();
        PlayerMover slab = LevelScene.Slab;
        Vector3 h = HandleOf(slab);
        Grab(play, slab);
        Drag(play, h, Vector3.right * 3f, 2f);
        Console.WriteLine("slab " + slab.transform.position + " crate " + GameObject.Find("Crate").transform.position + " bridge " + GameObject.Find("Bridge").transform.position);
        Commands.Run("release");
        play.Seconds(2f);
        Console.WriteLine("slab " + slab.transform.position);

        PlayerRotator crank = LevelScene.Crank;
        h = HandleOf(crank);
        Grab(play, crank);
        Console.WriteLine("selected " + ReticleManager.instance.GetSelectedInteractiveObject());
        Drag(play, h, Vector3.right * 1.5f, 1f);
        Console.WriteLine("crank " + crank.GetRotationAmount() + " " + crank.transform.eulerAngles + " gear " + GameObject.Find("Gear").transform.eulerAngles);
        Drag(play, h, Vector3.right * 1.5f + Vector3.forward * 1.5f, 1f);
        Console.WriteLine("crank " + crank.GetRotationAmount() + " " + crank.transform.eulerAngles + " gear " + GameObject.Find("Gear").transform.eulerAngles);
        Commands.Run("release");
        play.Seconds(2f);
        Console.WriteLine("crank " + crank.GetRotationAmount() + " " + crank.transform.eulerAngles + " gate selectable " + LevelScene.Gate.CanBeSelected());

        PlayerSplineMover cart = LevelScene.Cart;
        h = HandleOf(cart);
        Console.WriteLine("cart " + cart.transform.position + " " + cart.GetSplineProgress());
        Grab(play, cart);
        Console.WriteLine("selected " + ReticleManager.instance.GetSelectedInteractiveObject());
        for (int i = 0; i < 8; i++)
        {
            Aim(HandleOf(cart) + new Vector3(1.5f, 0f, 0.3f * i));
            play.Seconds(0.5f);
            Console.WriteLine("cart " + cart.transform.position + " " + cart.GetSplineProgress() + " track " + cart.GetCurrentTrack().index);
        }
        Commands.Run("release");
        play.Seconds(2f);
        Console.WriteLine("cart " + cart.transform.position + " " + cart.GetSplineProgress() + " track " + cart.GetCurrentTrack().index);
        foreach (string l in _log) Console.WriteLine("LOG " + l);
    }
}
