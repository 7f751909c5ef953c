using System;
using System.Collections.Generic;
using PrineVia;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Xunit.Abstractions;

public class ItemTests
{
    readonly ITestOutputHelper _out;
    public ItemTests(ITestOutputHelper o) { _out = o; }

    static void Aim(Vector3 target)
    {
        for (int i = 0; i < 3; i++)
        {
            Vector3 dir = target - PlayerInput.instance.transform.position;
            DeviceInput.Orientation = Quaternion.Inverse(TBCameraRig.instance.transform.rotation) * Quaternion.LookRotation(dir);
            Commands.Frames(1);
        }
    }

    [Fact]
    public void Explore()
    {
        using var play = new Play();
        var log = new List<string>();
        Application.LogCallback cb = (m, s, t) => log.Add(t + ": " + m);
        Application.logMessageReceived += cb;
        try
        {
            play.Load("Forest02");
            play.Seconds(1f);
            Item torch = GameObject.Find("Torch").GetComponent<Item>();
            Aim(torch.transform.position);
 var pi = PlayerInput.instance.transform; RaycastHit h; bool ok = Physics.Raycast(pi.position, TBDaydreamArmModel.instance.transform.forward, out h, 50f, ReticleManager.instance.layerMask);
            _out.WriteLine("src " + pi.position + " fwd " + TBDaydreamArmModel.instance.transform.forward + " want " + (torch.transform.position - pi.position).normalized + " hit " + ok + " " + (ok ? h.collider.name + h.point : "") + " any " + Physics.Raycast(pi.position, TBDaydreamArmModel.instance.transform.forward, out h, 50f) + (h.collider != null ? h.collider.name : "") + " torchcol " + torch.GetComponent<Collider>().bounds + torch.gameObject.activeInHierarchy);
            _out.WriteLine("mask " + ReticleManager.instance.layerMask.value + " layer " + torch.gameObject.layer + " bounds " + torch.GetComponent<Collider>().bounds + " en " + torch.GetComponent<Collider>().enabled + " ray " + torch.GetComponent<Collider>().Raycast(new Ray(pi.position, TBDaydreamArmModel.instance.transform.forward), out h, 50f));
            _out.WriteLine("hover " + ReticleManager.instance.GetHoveredObject());
            DeviceInput.ClickButton = true; play.Frames(2); DeviceInput.ClickButton = false;
            for (int k = 0; k < 10; k++) { play.Seconds(1f); _out.WriteLine("t" + k + " kid " + Kid.instance.transform.position + " torch " + torch.transform.position + " " + torch.gameObject.activeSelf); }
            _out.WriteLine("kid " + Kid.instance.transform.position + " eq " + Kid.instance.GetEquippedItem() + " parent " + torch.transform.parent);
        }
        finally { Application.logMessageReceived -= cb; foreach (var l in log) _out.WriteLine(l); }
    }
}
