using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.StandIn;
using PrineVia;
using Xunit;

public class GrabTests
{
    /// <summary>Points the controller at a world point (the arm model moves the ray's origin with the aim, so twice).</summary>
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

    [Fact]
    public void Probe()
    {
        using Play play = new Play();
        List<string> log = new List<string>();
        Application.logMessageReceived += (m, s, t) => log.Add(t + " " + m + (t == LogType.Exception ? s : ""));
        play.Load("Forest01");
        for (int i = 0; i < 6; i++) { Console.WriteLine("t" + i + " mask " + ReticleManager.instance.layerMask.value + " hasDest " + Kid.instance.Controller.HasDestinationTransform()+ " kid " + Kid.instance.transform.position); play.Seconds(0.5f); }
        Aim(HandleOf(LevelScene.Slab));
        play.Frames(3);
        Console.WriteLine("rig " + TBCameraRig.instance.transform.position + TBCameraRig.instance.transform.eulerAngles + " input " + PlayerInput.instance.transform.position + " handle " + HandleOf(LevelScene.Slab));
        Console.WriteLine("mask " + ReticleManager.instance.layerMask.value + " hit " + ReticleManager.instance.GetRaycastHit().collider);
        Console.WriteLine("reticle " + ReticleManager.instance.transform.position + " hovered " + ReticleManager.instance.GetHoveredObject() + " closest " + LevelScene.Slab.GetClosestHandle() + " type " + ReticleManager.instance.GetActiveReticleType());
        Commands.Run("click");
        play.Frames(2);
        Aim(HandleOf(LevelScene.Slab) + Vector3.right * 3f);
        play.Seconds(2f);
        Console.WriteLine("slab " + LevelScene.Slab.transform.position + " crate " + GameObject.Find("Crate").transform.position + " bridge " + GameObject.Find("Bridge").transform.position);
        Commands.Run("release");
        play.Seconds(2f);
        Console.WriteLine("slab " + LevelScene.Slab.transform.position + " crate " + GameObject.Find("Crate").transform.position + " bridge " + GameObject.Find("Bridge").transform.position);
        foreach (string l in log) Console.WriteLine("LOG " + l);
    }
}
