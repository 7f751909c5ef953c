using System;
using System.Collections.Generic;
using PrineVia;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Xunit.Abstractions;

public class KidAnimTests
{
    readonly ITestOutputHelper _out;
    public KidAnimTests(ITestOutputHelper o) { _out = o; }

    static Animator KidAnimator => Kid.instance.Anim.GetAnimator();
    static float Speed => KidAnimator.GetFloat(KidAnimHashIDs.hMovementSpeedFloat);

    static void Aim(Vector3 target)
    {
        for (int i = 0; i < 3; i++)
        {
            DeviceInput.Orientation = Quaternion.Inverse(TBCameraRig.instance.transform.rotation) * Quaternion.LookRotation(target - PlayerInput.instance.transform.position);
            Commands.Frames(1);
        }
    }

    /// <summary>The player holds the click on the ground near the kid, then leads it toward spot.</summary>
    static void Lead(Play play, Vector3 spot, float seconds)
    {
        Vector3 kid = Kid.instance.transform.position;
        Aim(kid + Vector3.ClampMagnitude(spot - kid, 1.5f));
        Commands.Run("click");
        Aim(spot);
        play.Seconds(seconds);
    }

    [Fact]
    public void Scratch()
    {
        using Play play = new Play();
        List<string> log = new List<string>();
        Application.LogCallback cb = (m, s, t) => log.Add(t + " " + m + (t == LogType.Exception ? s : ""));
        Application.logMessageReceived += cb;
        play.Load("Forest01");
        play.Seconds(0.5f);
        Animator a = KidAnimator;
        Lead(play, new Vector3(9.9f, 0f, -1.5f), 0f);
        for (int i = 0; i < 36; i++)
        {
            play.Seconds(0.25f);
            _out.WriteLine($"{Time.time:F2} kid {Kid.instance.transform.position} speed {Speed:F3} trig {string.Join(",", a.standInTriggersSet.ConvertAll(NameOf))} size {a.GetInteger(KidAnimHashIDs.suddenStopSizeInt)}");
        }
        Commands.Run("release");
        Kid.instance.transform.position = new Vector3(5f, 0f, 3f);
        play.Seconds(0.5f);
        Lead(play, new Vector3(5f, 0f, 6f), 0f);
        for (int i = 0; i < 20; i++)
        {
            play.Seconds(0.25f);
            _out.WriteLine($"{Time.time:F2} kid {Kid.instance.transform.position} speed {Speed:F3} ladder {a.GetBool(KidAnimHashIDs.onLadderBool)} lspeed {a.GetFloat(KidAnimHashIDs.ladderSpeedFloat)} trig {string.Join(",", a.standInTriggersSet.ConvertAll(NameOf))}");
        }
        foreach (var l in log) _out.WriteLine("LOG " + l);
        Application.logMessageReceived -= cb;
    }

    static string NameOf(int h)
    {
        foreach (var f in typeof(KidAnimHashIDs).GetFields()) if (f.FieldType == typeof(int) && (int)f.GetValue(null) == h) return f.Name;
        return h.ToString();
    }
}
