using System;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Xunit.Abstractions;

public class NPCTests
{
    readonly ITestOutputHelper _out;
    public NPCTests(ITestOutputHelper o) { _out = o; }

    [Fact]
    public void Scratch()
    {
        using var play = new Play();
        Application.logMessageReceived += (m, s, t) => { if (t != LogType.Log || m.Contains("Fade") || m.Contains("fail")) _out.WriteLine(t + " " + m + " " + s); };
        play.Load("Forest01");
        var dog = GameObject.Find("Dog").transform;
        var spider = GameObject.Find("Spider").transform;
        play.Seconds(1);
        foreach (var a in new string[0]) { Commands.Run("aim "+a); play.Frames(2); _out.WriteLine(a+" reticle "+ReticleManager.instance.transform.position+" rig "+PrineVia.TBCameraRig.instance.transform.position+" cam "+ThirdPersonFollowCamera.instance.transform.position); }
        Commands.Run("aim 0 -10"); Commands.Run("click");
        for (int i = 0; i < 20; i++)
        {
            play.Seconds(0.5f);
            _out.WriteLine($"t={Time.time:F1} kid={Kid.instance.transform.position} emo={KidEmotionController.GetCurrentEmotion()} dog={dog.position} spider={spider.position} fwd={spider.forward}");
        }
    }
}
