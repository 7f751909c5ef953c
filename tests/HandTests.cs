/*
 * Drives the motion-controller hand code through a built scene and checks grabbing, highlighting,
 * throwing, hand-over, spring attachment and billboarding. The constructor copies the game's
 * resources into the play's own data folder and edits the copied controller settings to allow one
 * to two motion controllers. It then points the engine at that copy and registers a scene builder
 * before loading, so each test starts from the same rig, two controllers, hand-adding object and
 * ball. Dispose undoes the path and the log hook. Tests move a controller's transform as the hand,
 * hold triggers through the device input key set, and step frames or seconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PrineVia;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Motion-controller hands. The game ships with motion control off, so each test plays the host's
/// part with its own settings (motion control on) and a scene of its own: the rig with two tracked
/// controllers, the object that adds the grabby hands, and a grabbable ball with a rigidbody.
/// </summary>
public class HandTests : IDisposable
{
    /// <summary>
    /// Trigger keys the tests add to or remove from the held-key set; a key stays held until it is
    /// removed.
    /// </summary>
    const KeyCode LeftTrigger = KeyCode.JoystickButton14, RightTrigger = KeyCode.JoystickButton15;

    /// <summary>
    /// Owns the running game for this test instance; Dispose releases it.
    /// </summary>
    readonly Play _play = new Play();
    /// <summary>
    /// Read before the constructor redirects the engine, so Dispose can put the original resource
    /// path back.
    /// </summary>
    readonly string _resources = Engine.ResourcesPath;
    /// <summary>
    /// Every log message received while the test runs, so assertions can look for the hand setup
    /// line and the sound lines.
    /// </summary>
    readonly List<string> _log = new List<string>();
    /// <summary>
    /// Filled in by the scene builder while the scene loads, so it is only set once Load has run.
    /// </summary>
    TBCameraRig _rig;
    GameObject _ball;

    public HandTests()
    {
        // Copies each resource file into the play's data folder, keeping the relative layout, so
        // the settings edit below touches only the copy. File.Copy without overwrite fails on an
        // existing file, so the folder must not already hold these files.
        string dir = Path.Combine(_play.DataFolder, "Resources");
        foreach (string f in Directory.GetFiles(_resources, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(dir, Path.GetRelativePath(_resources, f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to);
        }
        string settings = Path.Combine(dir, "Settings", "ControllerSettings.json");
        // The three plain text replacements only change the file if it holds those exact key and
        // value spellings; with any other spacing the setting stays as shipped and motion control
        // stays off.
        File.WriteAllText(settings, File.ReadAllText(settings).Replace("\"motionControlSupported\": false", "\"motionControlSupported\": true")
            .Replace("\"maxMotionControllers\": 0", "\"maxMotionControllers\": 2").Replace("\"minMotionControllers\": 0", "\"minMotionControllers\": 1"));
        // From here the engine reads resources from the edited copy.
        Engine.ResourcesPath = dir;
        Application.logMessageReceived += OnLog;
        // Assigned before Load so that the scene the load builds contains these objects. The
        // controllers are assigned to the rig before the grabby hands object exists, and the ball
        // comes last.
        Engine.BuildScene = scene =>
        {
            _rig = Scenes.CameraRig();
            Scenes.MasterAudioObject();
            _rig.leftController = Controller("LeftController", new Vector3(-0.3f, 1f, 0.3f));
            _rig.rightController = Controller("RightController", new Vector3(0.3f, 1f, 0.3f));
            new GameObject("GrabbyHands").AddComponent<TBAddGrabbyHands>();
            _ball = Grabbable("Ball", new Vector3(0f, 1f, 2f));
        };
        _play.Load("HandsRoom");
        // Gives the scene 0.3 s to finish its startup, so device setup and hand adding have run
        // before any test body.
        _play.Seconds(0.3f);
    }

    public void Dispose()
    {
        // Unhooked first so that messages logged while the game shuts down are not collected.
        Application.logMessageReceived -= OnLog;
        Engine.ResourcesPath = _resources;
        _play.Dispose();
    }

    void OnLog(string message, string stack, LogType type) { _log.Add(message); }

    /// <summary>
    /// Builds a controller under the rig. SetParent with false keeps local values, and the position
    /// set after it is in world space.
    /// </summary>
    TBTrackedController Controller(string name, Vector3 position)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(_rig.transform, false);
        go.transform.position = position;
        TBTrackedController c = go.AddComponent<TBTrackedController>();
        // Both handedness fields share one hand model and one hardware model, so deactivating the
        // left fields deactivates the only template of each; the tests then look for their clones
        // under the controller.
        c.defaultLeftController = c.defaultRightController = new GameObject("HandModel");
        c.defaultLeftHardware = c.defaultRightHardware = new GameObject("ControllerModel");
        c.defaultLeftController.SetActive(false);
        c.defaultLeftHardware.SetActive(false);
        return c;
    }

    /// <summary>
    /// A ball of radius 0.05 on the grabbable layer, with a rigidbody for joints to attach to and a
    /// respawn component; it is static because it uses no test state.
    /// </summary>
    static GameObject Grabbable(string name, Vector3 position)
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        go.AddComponent<SphereCollider>().radius = 0.05f;
        go.AddComponent<MeshRenderer>();
        go.layer = LayerMask.NameToLayer("Grabby Objects");
        go.AddComponent<Rigidbody>();
        go.AddComponent<TBRespawnGrabbyObject>();
        return go;
    }

    /// <summary>
    /// The hand is the controller's own transform, so moving it moves the hand the grab code reads.
    /// </summary>
    Transform Hand(TBTrackedController c) { return c.transform; }

    /// <summary>
    /// Holds the trigger and steps one frame; the key stays down until a test removes it.
    /// </summary>
    void Press(KeyCode trigger) { DeviceInput.Keys.Add(trigger); _play.Frames(1); }

    [Fact]
    public void TrackedDevicesComeUpAndBothControllersGetGrabbyHands()
    {
        // After the constructor's wait, the test expects device setup to be finished, the left
        // controller registered under its type, and on each controller a shown hand model and a
        // hidden hardware model.
        TBTrackedDeviceManager devices = TBManagers.instance.TrackedDeviceManager;
        Assert.True(devices.DevicesAreReady());
        Assert.Same(_rig.leftController, devices.GetTrackedDevice(TBTrackedDeviceType.LeftController));
        Assert.Contains("Added grabby hands!", _log);
        foreach (TBTrackedController c in new[] { _rig.leftController, _rig.rightController })
        {
            Assert.NotNull(c.GetComponent<TBSwapGrabbyHand>());
            Assert.NotNull(c.GetComponent<TBPushyHand>());
            Assert.True(c.transform.Find("HandModel(Clone)").gameObject.activeSelf);
            Assert.False(c.transform.Find("ControllerModel(Clone)").gameObject.activeSelf);
        }
        // Asking the right hand for its opposite must yield the left hand's grabbing component.
        Assert.Equal(TBTrackedDeviceType.LeftController,
            _rig.rightController.GetComponent<TBSwapGrabbyHand>().GetOppositeHandRefs().grabbyHand.GetHandedness());

        // Space reruns the setup: no controller gets a second set of hands.
        DeviceInput.Keys.Add(KeyCode.Space);
        // Three frames let the key press reach the setup code; counting the components afterwards
        // shows that the rerun added none.
        _play.Frames(3);
        foreach (TBTrackedController c in new[] { _rig.leftController, _rig.rightController })
        {
            Assert.Single(c.GetComponents<TBSwapGrabbyHand>());
            Assert.Single(c.GetComponents<TBPushyHand>());
        }
    }

    [Fact]
    public void AHorizontalBillboardTiltsToFaceTheHead()
    {
        // The sign is configured while inactive and activated only once the billboard type is set,
        // so its startup sees Horizontal.
        GameObject sign = new GameObject("Sign");
        sign.SetActive(false);
        sign.transform.position = new Vector3(0f, 3f, 2f);
        sign.AddComponent<TBBillboardToPlayer>().billboardType = TBBillboardToPlayer.BillboardTypes.Horizontal;
        sign.SetActive(true);
        _play.Frames(2);
        Vector3 head = TBCameraRig.instance.GetTBCenter().position;
        // The expected facing is the direction from the sign at (0, 3, 2) to the head with x
        // dropped: the sign only pitches, and its forward must match within 0.001.
        Vector3 toHead = new Vector3(0f, head.y - 3f, head.z - 2f).normalized;
        Assert.True(Vector3.Distance(toHead, sign.transform.forward) < 0.001f, sign.transform.forward.ToString());
    }

    [Fact]
    public void AHandHighlightsGrabsThrowsAndTheObjectRespawns()
    {
        Transform hand = Hand(_rig.rightController);
        // Placed 0.05 m from the ball's centre, the hand touches the ball's 0.05 m sphere, and one
        // frame later the ball shows the 0.35 grey highlight.
        hand.position = _ball.transform.position + new Vector3(0.05f, 0f, 0f);
        hand.rotation = Quaternion.Euler(0f, 350f, 0f);
        _play.Frames(1);
        Assert.Equal(new Color(0.35f, 0.35f, 0.35f), _ball.GetComponent<Renderer>().material.GetColor("_EmissionColor"));

        Press(RightTrigger);
        FixedJoint joint = _ball.GetComponent<FixedJoint>();
        // The grab joins the ball to the hand's rigidbody with a fixed joint that breaks at 2500,
        // plays the pickup sound at the right controller, hides the hand model and clears the
        // highlight to black.
        Assert.Same(hand.GetComponent<Rigidbody>(), joint.connectedBody);
        Assert.Equal(2500f, joint.breakForce);
        Assert.Contains("MasterAudio: play 'GrabbyHand_Pickup' at RightController", _log);
        Assert.False(hand.Find("HandModel(Clone)").gameObject.activeSelf);
        Assert.Equal(Color.black, _ball.GetComponent<Renderer>().material.GetColor("_EmissionColor"));

        // The hand swings right at 0.02 m a frame (1.2 m/s), turning 1 degree a frame across north
        // (60 degrees a second), and lets go on the swing.
        for (int i = 0; i < 12; i++)
        {
            // The trigger is released on the last of the twelve frames, while the hand is still
            // moving.
            if (i == 11) DeviceInput.Keys.Remove(RightTrigger);
            hand.position += new Vector3(0.02f, 0f, 0f);
            hand.rotation = Quaternion.Euler(0f, 351f + i, 0f);
            _play.Frames(1);
        }
        Assert.Null(_ball.GetComponent<FixedJoint>());
        Assert.True(hand.Find("HandModel(Clone)").gameObject.activeSelf);
        // The expected speeds are the per-frame steps times 60: 0.02 m × 60 = 1.2 along x, and 1
        // degree × 60 = 60 about y, the latter checked to whole units only.
        Assert.Equal(1.2f, _ball.GetComponent<Rigidbody>().velocity.x, 2);
        Assert.Equal(60f, _ball.GetComponent<Rigidbody>().angularVelocity.y, 0);
        // Right after release the ball sits on a separate layer; 0.3 s later it is back on the
        // grabbable layer.
        Assert.Equal("Grabby Released Objects", LayerMask.LayerToName(_ball.layer));
        _play.Seconds(0.3f);
        Assert.Equal("Grabby Objects", LayerMask.LayerToName(_ball.layer));

        // The ball flies off (physics' part); three seconds after the release it is back.
        _ball.transform.position = new Vector3(5f, 0f, 5f);
        // The release came at the end of the swing and 0.3 s have already passed. At 0.3 + 2.6 =
        // 2.9 s the ball is still where it was moved; 0.2 s more (3.1 s) puts it back at its
        // start, (0, 1, 2).
        _play.Seconds(2.6f);
        Assert.Equal(new Vector3(5f, 0f, 5f), _ball.transform.position);
        _play.Seconds(0.2f);
        Assert.Equal(new Vector3(0f, 1f, 2f), _ball.transform.position);
    }

    [Fact]
    public void GrabbingWhatTheOtherHandHoldsHandsItOver()
    {
        // The hands sit 0.05 m on either side of the ball, so both can reach it.
        Transform right = Hand(_rig.rightController), left = Hand(_rig.leftController);
        right.position = _ball.transform.position + new Vector3(0.05f, 0f, 0f);
        left.position = _ball.transform.position - new Vector3(0.05f, 0f, 0f);
        _play.Frames(1);
        Press(RightTrigger);
        FixedJoint joint = _ball.GetComponent<FixedJoint>();

        Press(LeftTrigger);
        // The second grab keeps the same joint and only moves its connected body to the left hand.
        // The right hand then holds nothing and shows its model again, while the left hides its
        // own.
        Assert.Same(joint, _ball.GetComponent<FixedJoint>());
        Assert.Same(left.GetComponent<Rigidbody>(), joint.connectedBody);
        Assert.Null(right.GetComponent<TBSwapGrabbyHand>().GetTouchyTransform());
        Assert.Same(_ball.transform, left.GetComponent<TBSwapGrabbyHand>().GetTouchyTransform());
        Assert.True(right.Find("HandModel(Clone)").gameObject.activeSelf);
        Assert.False(left.Find("HandModel(Clone)").gameObject.activeSelf);
    }

    [Fact]
    public void ASpringAttachedObjectHangsOnASpringJointUntilLetGo()
    {
        // Setting the attach type before any frame runs makes the grab use a spring joint of
        // strength 2000 instead of a fixed joint.
        _ball.AddComponent<TBTouchyObject>().attachType = TBTouchyAttachType.RigidSpring;
        Transform hand = Hand(_rig.rightController);
        hand.position = _ball.transform.position + new Vector3(0.05f, 0f, 0f);
        _play.Frames(1);
        Press(RightTrigger);
        SpringJoint spring = _ball.GetComponent<SpringJoint>();
        Assert.Same(hand.GetComponent<Rigidbody>(), spring.connectedBody);
        Assert.Equal(2000f, spring.spring);
        Assert.Null(_ball.GetComponent<FixedJoint>());

        DeviceInput.Keys.Remove(RightTrigger);
        // Two frames after letting go, the spring joint is gone.
        _play.Frames(2);
        Assert.Null(_ball.GetComponent<SpringJoint>());
    }

    [Fact]
    public void GrabWithNothingInReachGrabsNothing()
    {
        // At 0.2 m from the ball's centre the hand is outside its 0.05 m radius: there is no
        // joint, no glow component and no pickup sound.
        Hand(_rig.rightController).position = _ball.transform.position + new Vector3(0.2f, 0f, 0f);
        Press(RightTrigger);
        Assert.Null(_ball.GetComponent<FixedJoint>());
        Assert.Null(_ball.GetComponent<TBGrabbyGlow>());
        Assert.DoesNotContain(_log, l => l.Contains("GrabbyHand_Pickup"));
    }

    [Fact]
    public void TheHandTakesTheObjectNearestToIt()
    {
        // The near object sits 0.1 m past the ball. With the hand at +0.06 it is 0.04 m from the
        // near object and 0.06 m from the ball, so the near one glows.
        GameObject near = Grabbable("Near", _ball.transform.position + new Vector3(0.1f, 0f, 0f));
        Transform hand = Hand(_rig.rightController);
        hand.position = _ball.transform.position + new Vector3(0.06f, 0f, 0f);
        _play.Frames(1);
        Assert.NotNull(near.GetComponent<TBGrabbyGlow>());
        Assert.Null(_ball.GetComponent<TBGrabbyGlow>());

        // Moving nearer the ball moves the highlight over to it.
        hand.position = _ball.transform.position + new Vector3(0.03f, 0f, 0f);
        // At +0.03 the ball is 0.03 m away and the near object 0.07 m, so the near one's emission
        // returns to black and the trigger grabs the ball.
        _play.Frames(1);
        Assert.Equal(Color.black, near.GetComponent<Renderer>().material.GetColor("_EmissionColor"));
        Press(RightTrigger);
        Assert.NotNull(_ball.GetComponent<FixedJoint>());
        Assert.Null(near.GetComponent<FixedJoint>());
    }
}
