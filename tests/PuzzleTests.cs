/*
 * Tests for the puzzle pieces of a level, each run in its own Play on the Forest01 scene (one on
 * Caves01). Each test drives the game either as a player would, through aimed clicks and held
 * walks via Use and Walk, or by calling a piece's own methods directly. Results are read from
 * positions, rotations, lamp colours, charge counts and the MasterAudio lines collected by
 * KidCoreTests.Log. Connected and Point build standalone connected objects and waypoints inside
 * the loaded scene, so goal progress can be checked against exact positions and angles.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Objects the kid operates, triggered objects, conditions, charges and lamps.</summary>
public class PuzzleTests
{
    /// <summary>
    /// Returns a Play that the caller owns and must dispose, which every test does with a using
    /// declaration. The half second after the load lets the scene settle before the test acts.
    /// </summary>
    public static Play Level(string scene)
    {
        Play play = new Play();
        play.Load(scene);
        // The load runs only the one frame that builds the scene, so these extra frames are what
        // let the freshly built pieces start up.
        play.Seconds(0.5f);
        return play;
    }

    /// <summary>The player points at the object's icon and clicks: the kid walks there and uses it.</summary>
    internal static void Use(Play play, KidInteractiveObject o, float seconds)
    {
        // The aim goes at the object's interaction icon rather than the object itself, so the
        // click selects the piece the way a player's tap on its icon would.
        KidCoreTests.Aim(o.GetInteractionIcon().transform.position);
        Commands.Run("click");
        Commands.Run("release");
        // A count of zero leaves the kid mid-approach, so a caller can step frame by frame and
        // catch an in-between state.
        play.Seconds(seconds);
    }

    /// <summary>The player holds the click by the kid and leads him to spot, letting go there.</summary>
    static void Walk(Play play, Vector3 spot)
    {
        // The first aim is clamped to 1.5 units toward the spot. For example, a spot 4 units away
        // is first aimed at 1.5 units along that line, so the held click begins beside the kid
        // before the aim moves to the spot.
        Vector3 kid = Kid.instance.transform.position;
        KidCoreTests.Aim(kid + Vector3.ClampMagnitude(spot - kid, 1.5f));
        Commands.Run("click");
        KidCoreTests.Aim(spot);
        // Only the horizontal distance counts, so a plate that sinks under the kid cannot keep the
        // loop running. The loop is capped at 600 frames so that a kid who never arrives still
        // ends the walk.
        for (int i = 0; i < 600 && Vector3.ProjectOnPlane(spot - Kid.instance.transform.position, Vector3.up).magnitude > 0.2f; i++) play.Frames(1);
        Commands.Run("release");
        // After the release, half a second lets any plate under the kid react before the caller
        // checks it.
        play.Seconds(0.5f);
    }

    /// <summary>
    /// Most pieces in these tests move only vertically, so their height alone tells their state.
    /// </summary>
    static float Y(Component c) => c.transform.position.y;

    [Fact]
    public void TheKidSentToTheLeverPullsItTheDoorOpensAndPulledAgainItCloses()
    {
        using Play play = Level("Forest01");
        // The log must be taken before any action so that it collects every sound line the test
        // goes on to check.
        List<string> log = KidCoreTests.Log();
        KidLever lever = LevelScene.DoorLever;
        Use(play, lever, 4f);
        // While the kid walks to the lever and uses it, its icon is hidden.
        Assert.False(lever.GetInteractionIcon().gameObject.activeSelf);
        play.Seconds(5f);
        Assert.True(Vector3.Distance(lever.interactionLocation.position, Kid.instance.transform.position) < 0.05f);
        Assert.Contains("MasterAudio: play 'lever_activate' at DoorLever", log);
        Assert.Contains("MasterAudio: play 'mvr_stone_loop' following Door", log);
        // At y 3 the door is open; later checks treat y 1 as closed.
        Assert.Equal(3f, Y(LevelScene.Door), 3);
        Assert.True(lever.GetInteractionIcon().gameObject.activeSelf);

        Use(play, lever, 3.5f);
        // A second use of a pulled lever plays the reverse animation, and it logs the same
        // activation sound again rather than a different one.
        Assert.Equal((int)KidInteractiveObject.Animations.UseLeverReverse, Kid.instance.Anim.GetAnimator().GetInteger(KidAnimHashIDs.interactionIndexInt));
        Assert.Equal(2, log.FindAll(l => l == "MasterAudio: play 'lever_activate' at DoorLever").Count);
        Assert.Equal(1f, Y(LevelScene.Door), 3);
    }

    [Fact]
    public void PlatesSinkUnderTheKidTheToggleOneTurnsTheBridgeAndThePairChargesTheCounterWhenBothArePressed()
    {
        using Play play = Level("Forest01");
        List<string> log = KidCoreTests.Log();
        Quaternion bridgeStart = LevelScene.Bridge.transform.rotation;
        // The kid is led onto the plate rather than sent to it by a click, so the plate sinks
        // because he stands on it.
        Walk(play, LevelScene.TogglePlate.transform.position);
        play.Seconds(2f);
        Assert.Contains("MasterAudio: play 'floor_button_down' at TogglePlate", log);
        Assert.Equal(0f, Y(LevelScene.TogglePlate), 3);
        Assert.Equal(90f, Quaternion.Angle(bridgeStart, LevelScene.Bridge.transform.rotation), 1);

        // Off the toggle plate onto the first of the pair: the toggle plate rises and the bridge turns back.
        Walk(play, LevelScene.PlateA.transform.position);
        play.Seconds(2f);
        Assert.Contains("MasterAudio: play 'floor_button_up' at TogglePlate", log);
        Assert.Equal(0.1f, Y(LevelScene.TogglePlate), 3);
        Assert.Equal(0f, Quaternion.Angle(bridgeStart, LevelScene.Bridge.transform.rotation), 1);
        Assert.Equal(0f, Y(LevelScene.PlateA), 3);
        // One plate of the pair down on its own adds no charge.
        Assert.Equal(0, LevelScene.Counter.GetCurrentCharge());

        // The second of the pair completes both; the first stays down though the kid has left it.
        Walk(play, LevelScene.PlateB.transform.position);
        // No extra seconds are needed here: Walk's own half second after the release already
        // covers the charge and the first lamp turning green.
        Assert.Equal(1, LevelScene.Counter.GetCurrentCharge());
        Assert.Equal(Color.green, LevelScene.Lamps[0].GetComponent<Light>().color);
        Assert.Equal(0f, Y(LevelScene.PlateA), 3);
    }

    [Fact]
    public void TheKidTurnsTheCrankUntilItsRotationGoalIsMetAndItChargesTheCounter()
    {
        using Play play = Level("Forest01");
        KidRotator wheel = LevelScene.Wheel;
        // Nine seconds cover the walk and a full turn. A rotation amount between 360 and 370 is
        // treated as one turn meeting its goal, which then leaves the crank unselectable and the
        // kid with no target.
        Use(play, wheel, 9f);
        Assert.Equal((int)KidInteractiveObject.Animations.CrankVertical, Kid.instance.Anim.GetAnimator().GetInteger(KidAnimHashIDs.interactionIndexInt));
        Assert.InRange(wheel.GetComponent<RotationAmountGoal>().GetRotationAmount(), 360f, 370f);
        Assert.Equal(1, LevelScene.Counter.GetCurrentCharge());
        Assert.False(wheel.CanBeSelected());
        Assert.False(Kid.instance.HasTargetObject());
    }

    [Fact]
    public void TheFullCounterLightsItsLampsTintsThePillarsAndSendsThePlatformAlongItsPath()
    {
        using Play play = Level("Forest01");
        MultiInputTrigger counter = LevelScene.Counter;
        Condition full = counter.GetComponent<Condition>();
        Material stone = LevelScene.Pillars[0].GetComponent<Renderer>().sharedMaterial;
        // The counter fills at two charges, so after only one its condition is unmet and the
        // second lamp stays black.
        counter.AddCharge();
        Assert.False(full.IsMet());
        Assert.Equal(Color.black, LevelScene.Lamps[1].GetComponent<Light>().color);
        counter.AddCharge();
        play.Seconds(2.5f);
        Assert.True(full.IsMet());
        Assert.Equal("LampOn", LevelScene.Lamps[1].GetComponent<MeshFilter>().mesh.name);
        Material tinted = LevelScene.Pillars[1].GetComponent<Renderer>().sharedMaterial;
        // Both pillars end up sharing one new material instance, different from the stone they
        // started with, with the tint colour checked below.
        Assert.Same(tinted, LevelScene.Pillars[0].GetComponent<Renderer>().sharedMaterial);
        Assert.NotSame(stone, tinted);
        Assert.Equal(new Color(0.2f, 0.9f, 0.3f, 1f), tinted.color);
        // After 2.5 seconds the platform has reached the end of its path.
        Assert.True(Vector3.Distance(new Vector3(-5.5f, 0.1f, -5.5f), LevelScene.Platform.transform.position) < 0.01f);
    }

    [Fact]
    public void TheClampLeverClosesTheClampWhichGrabsTheCrateOnlyOnceTheCounterIsFullAndLetsGo()
    {
        using Play play = Level("Forest01");
        KidLever lever = LevelScene.ClampLever;
        Transform crate = GameObject.Find("ClampCrate").transform;
        Transform arm = LevelScene.Clamp.clampArms[0].transform;
        // Use with zero seconds returns at once, and the loop then steps until the first arm
        // leaves its open x of 0.6. That catches the lever at the very start of the close; the
        // 600-frame cap stops the loop if the arm never moves.
        Use(play, lever, 0f);
        for (int i = 0; i < 600 && arm.localPosition.x > 0.599f; i++) play.Frames(1);
        Assert.False(lever.CanBeSelected());                                // locked from the start of the close
        play.Seconds(1.5f);
        Assert.False(lever.CanBeSelected());
        play.Seconds(1.5f);
        // With the counter still empty, the clamp closes and opens again without grabbing, so the
        // crate stays parented under the zone's KidPuzzles and the lever becomes usable again.
        Assert.Same(LevelScene.ZoneA.Find("KidPuzzles"), crate.parent);
        Assert.True(lever.CanBeSelected());

        // Two charges fill the counter, and only then does a closing clamp take the crate under
        // its own transform.
        LevelScene.Counter.AddCharges(2);
        Use(play, lever, 5f);
        Assert.Same(LevelScene.Clamp.transform, crate.parent);
        Use(play, lever, 4f);
        Assert.Same(LevelScene.ZoneA.Find("KidPuzzles"), crate.parent);
        // A second pull releases the crate back to the zone and leaves the arm fully open at 0.6.
        Assert.Equal(0.6f, LevelScene.Clamp.clampArms[0].transform.localPosition.x, 3);
    }

    [Fact]
    public void TheKidsFailureReturnsThePiecesOfTheZoneToTheirStart()
    {
        using Play play = Level("Forest01");
        Transform arm = LevelScene.Clamp.clampArms[0].transform;
        Use(play, LevelScene.DoorLever, 9f);
        Assert.Equal(3f, Y(LevelScene.Door), 3);
        Use(play, LevelScene.ClampLever, 9f);                               // the empty clamp closes and reopens
        Assert.Equal(0.6f, arm.localPosition.x, 3);
        // The kid fails with the door open and the clamp already cycled, which shows the reset
        // returns pieces that had moved, not just the ones that were mid-move.
        Kid.instance.Fail();
        play.Seconds(3f);
        Assert.Equal(1f, Y(LevelScene.Door), 3);
        Assert.Equal(0.6f, arm.localPosition.x, 3);
        // The lever is usable again right after the reset and needs only one pull to close, so the
        // reset leaves no extra lever state behind.
        Assert.True(LevelScene.ClampLever.CanBeSelected());
        Use(play, LevelScene.DoorLever, 9f);
        Assert.Equal(3f, Y(LevelScene.Door), 3);
        Use(play, LevelScene.ClampLever, 0f);
        for (int i = 0; i < 600 && arm.localPosition.x > 0.599f; i++) play.Frames(1);
        Assert.False(LevelScene.ClampLever.CanBeSelected());                // one pull closes it again
    }

    [Fact]
    public void APieceNeedingAnItemTheKidHasNotEquippedIsNotUsed()
    {
        using Play play = Level("Forest01");
        List<string> log = KidCoreTests.Log();
        // The lock is picked out as the one KidButton whose item requirement is a key, the item
        // the kid does not have equipped.
        KidButton gateLock = System.Array.Find(Object.FindObjectsOfType<KidButton>(), k => k.itemRequirement == Item.Types.Key);
        Use(play, gateLock, 7f);
        Assert.Equal((int)KidInteractiveObject.Animations.WrongItem, Kid.instance.Anim.GetAnimator().GetInteger(KidAnimHashIDs.interactionIndexInt));
        play.Seconds(2f);
        // The wrong-item animation plays in place of the button's own press, so no press sound is
        // logged and the lock stays selectable.
        Assert.DoesNotContain("MasterAudio: play 'floor_button_down' at GateLock", log);
        Assert.True(gateLock.CanBeSelected());
        Assert.False(Kid.instance.HasTargetObject());
    }

    [Fact]
    public void ChargesClampToTheirRangeCompleteOnceAndTheirProgressEventsFollowTheCount()
    {
        using Play play = Level("Forest01");
        MultiInputTrigger counter = LevelScene.Counter;
        Light lamp0 = LevelScene.Lamps[0].GetComponent<Light>();
        int completed = 0;
        counter.OnComplete.AddListener(() => completed++);
        // Removing from an empty counter leaves it at zero, since the count cannot go below zero.
        counter.RemoveCharge();
        Assert.Equal(0, counter.GetCurrentCharge());
        counter.AddCharge();
        Assert.Equal(Color.green, lamp0.color);
        counter.RemoveCharge();
        Assert.Equal(Color.black, lamp0.color);
        // Five charges on a counter that fills at two leave it at 2.
        counter.AddCharges(5);
        Assert.Equal(2, counter.GetCurrentCharge());
        Assert.True(counter.GetComponent<Condition>().IsMet());
        counter.RemoveCharge();
        Assert.False(counter.GetComponent<Condition>().IsMet());
        // Refilling after one removal meets the condition again, yet OnComplete has fired only
        // once over both fillings.
        counter.AddCharge();
        Assert.Equal(1, completed);
    }

    [Fact]
    public void ARotatorReversedMidTurnGoesBackOnlyWhatItTurned()
    {
        using Play play = Level("Forest01");
        RotatorTriggeredObject bridge = LevelScene.Bridge;
        Quaternion start = bridge.transform.rotation;
        // After one second the bridge is only part of the way through its 90 degree turn, which
        // the 10 to 80 degree range checks.
        bridge.PlayForward();
        play.Seconds(1f);
        float turned = Quaternion.Angle(start, bridge.transform.rotation);
        Assert.InRange(turned, 10f, 80f);
        // The reverse starts from wherever the forward turn stopped, and within 2.5 seconds the
        // bridge is back at its start rotation.
        bridge.PlayReverse();
        play.Seconds(2.5f);
        Assert.Equal(0f, Quaternion.Angle(start, bridge.transform.rotation), 1);
        bridge.PlayForward();                                               // reset mid-turn: it stays at its start
        play.Seconds(0.5f);
        // A reset during a forward turn returns the bridge to its start and stops the turn, so a
        // later PlayForward still turns exactly 90 degrees from there.
        bridge.ResetObject();
        play.Seconds(2.5f);
        Assert.Equal(0f, Quaternion.Angle(start, bridge.transform.rotation), 1);
        bridge.PlayForward();
        play.Seconds(2.5f);
        Assert.Equal(90f, Quaternion.Angle(start, bridge.transform.rotation), 1);
    }

    [Fact]
    public void ThePlatformSentBackAlongItsPathKeepsItsFacing()
    {
        using Play play = Level("Forest01");
        SplineTriggeredObject platform = LevelScene.Platform;
        platform.PlayForward();
        play.Seconds(2.5f);
        // The platform is sent back from its end point. Half a second into the reverse it is well
        // under way, and its facing must then hold steady from frame to frame instead of flipping
        // around.
        platform.PlayReverse();
        play.Seconds(0.5f);
        Vector3 facing = platform.transform.forward;
        for (int i = 0; i < 5; i++)
        {
            play.Frames(1);
            Assert.True(Vector3.Angle(facing, platform.transform.forward) < 1f);
        }
    }

    /// <summary>Goals a and b drive the connected object (built as the scene would, woken after its fields are set).</summary>
    static T Connected<T>(out Goal a, out Goal b, System.Action<T> setUp) where T : ConnectedObject
    {
        // Locals carry the results out of the lambda because C# does not allow out parameters to
        // be captured inside one.
        Goal ga = null, gb = null;
        T connected = null;
        // Everything made inside Loading counts as part of the scene being built, so Awake runs
        // only after setUp has filled in the fields.
        UnityEngine.StandIn.Engine.Loading(() =>
        {
            ga = new GameObject("GoalA").AddComponent<Goal>();
            gb = new GameObject("GoalB").AddComponent<Goal>();
            connected = new GameObject(typeof(T).Name).AddComponent<T>();
            // Exactly two goals feed each connected object, and the tests below check the object's
            // position against the mean of the two goals' progress.
            connected.goals = new[] { new ConnectedObject.GoalDef { goal = ga }, new ConnectedObject.GoalDef { goal = gb } };
            setUp(connected);
        });
        a = ga;
        b = gb;
        return connected;
    }

    /// <summary>
    /// Builds a bare transform at the given point, used as a waypoint.
    /// </summary>
    static Transform Point(Vector3 at)
    {
        Transform t = new GameObject("Waypoint").transform;
        t.position = at;
        return t;
    }

    [Fact]
    public void MoversAtTheSceneRootGoAlongTheirWaypointsOrAxisByTheMeanOfTheirGoals()
    {
        using Play play = Level("Forest01");
        MoverConnectedObject lift = Connected<MoverConnectedObject>(out Goal a, out Goal b, o =>
        {
            // The lift starts at x 1, and its two waypoints make the path (1,0,0) to (3,0,0) to
            // (3,2,0).
            o.GetComponent<Transform>().position = new Vector3(1f, 0f, 0f);
            o.movementType = MoverConnectedObject.MovementType.Waypoint;
            o.waypoints = new[] { Point(new Vector3(3f, 0f, 0f)), Point(new Vector3(3f, 2f, 0f)) };
        });
        a.OverrideProgress(0.5f);                                           // mean 0.25: halfway to the first
        Assert.True(Vector3.Distance(new Vector3(2f, 0f, 0f), lift.transform.position) < 0.001f);
        b.OverrideProgress(1f);                                             // mean 0.75: halfway to the second
        Assert.True(Vector3.Distance(new Vector3(3f, 1f, 0f), lift.transform.position) < 0.001f);

        MoverConnectedObject riser = Connected<MoverConnectedObject>(out a, out b, o =>
        {
            o.GetComponent<Transform>().position = new Vector3(1f, 0f, 0f);
            // With no waypoints set, the riser moves along Y by at most 2 units. Goal a at 0.5
            // with b at 0 gives a mean of 0.25, which is 0.25 × 2 = 0.5 units up.
            o.movementAxis = Axis.Y;
            o.movementAmount = 2f;
        });
        a.OverrideProgress(0.5f);
        Assert.True(Vector3.Distance(new Vector3(1f, 0.5f, 0f), riser.transform.position) < 0.001f);
    }

    [Fact]
    public void RotatorsGivenTheirEndingOrTheirStartAndEndRotationsTurnFromStartToEnd()
    {
        using Play play = Level("Forest01");
        Quaternion end = Quaternion.Euler(0f, 30f, 0f);
        RotatorConnectedObject ending = Connected<RotatorConnectedObject>(out Goal a, out Goal b, o =>
        {
            // Under EndingRotation the object's placed rotation is its end, and it starts 90
            // degrees back about Y. With both goals at 1 it sits exactly at that end.
            o.GetComponent<Transform>().rotation = end;
            o.rotationAxis = Axis.Y;
            o.rotatorOptions = RotatorConnectedObject.RotatorOptions.EndingRotation;
            o.rotateByAnglesToGetHere = 90f;
        });
        RotatorConnectedObject explicitly = Connected<RotatorConnectedObject>(out Goal c, out Goal d, o =>
        {
            o.rotatorOptions = RotatorConnectedObject.RotatorOptions.None;
            // With no option set, the start is the object's own identity rotation and the end is
            // 60 degrees about Z. One goal full gives a mean of 0.5, so the object has turned 30
            // degrees.
            o.endRotation = new Vector3(0f, 0f, 60f);
        });
        a.OverrideProgress(1f);
        b.OverrideProgress(1f);
        Assert.Equal(0f, Quaternion.Angle(end, ending.transform.rotation), 1);
        c.OverrideProgress(1f);
        Assert.Equal(30f, Quaternion.Angle(Quaternion.identity, explicitly.transform.rotation), 1);
        d.OverrideProgress(1f);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(0f, 0f, 60f), explicitly.transform.rotation), 1);
    }

    [Fact]
    public void AnImaginaryItemSpotWithNoDefinitionLeavesTheOtherSpotsTheirItems()
    {
        using Play play = Level("Forest01");
        ImaginaryItemsManager.ImaginaryItemDef horn = System.Array.Find(ImaginaryItemsManager.instance.imaginaryItemDefs, d => d.itemType == ImaginaryItem.Type.Horn);
        // This second manager holds only the horn definition. Its spot search still turns up spots
        // that have no definition, and those must not shift the horn onto the wrong spot.
        ImaginaryItemsManager hornsOnly = new GameObject("HornsOnly").AddComponent<ImaginaryItemsManager>();
        hornsOnly.imaginaryItemDefs = new[] { horn };                       // the slingshot spot, found first, has none
        // One frame lets the new manager start and place its items.
        play.Frames(1);
        ImaginaryItem item = hornsOnly.GetComponentInChildren<ImaginaryItem>(true);
        Assert.Equal(ImaginaryItem.Type.Horn, item.itemType);
    }

    [Fact]
    public void ACavesWoodenCrankWearsTheCavesWoodRotatorHandle()
    {
        using Play play = Level("Caves01");
        // The crank's handle mesh is chosen from the level's environment and the crank's type, so
        // a cave level gets the cave wooden rotator handle.
        Assert.Equal("cav-handle-rotator-wood-atls", LevelScene.Crank.GetComponentInChildren<Handle>().GetComponent<MeshFilter>().sharedMesh.name);
    }

    [Fact]
    public void APlateOfAPairRaisesCompletionForBothOnlyWhenItsBuddyIsDownToo()
    {
        using Play play = Level("Forest01");
        int a = 0, b = 0;
        // Counting on both plates shows whether completion reaches the buddy plate and not just
        // the plate that was pressed.
        LevelScene.PlateA.OnInteractionComplete += () => a++;
        LevelScene.PlateB.OnInteractionComplete += () => b++;
        BaseCharacterController kid = Kid.instance.Controller;
        // The kid's controller is told directly that he stands on a plate, so the test controls
        // the order of presses without walking.
        kid.OnStandingOnObject(LevelScene.PlateB.gameObject);
        play.Seconds(0.5f);
        Assert.Equal(0, a + b);
        kid.OnLeaveObject(LevelScene.PlateB.gameObject);
        kid.OnStandingOnObject(LevelScene.PlateA.gameObject);
        play.Seconds(0.5f);
        // A second standing call on PlateA while it is already down must not raise completion
        // again, so each count stays at one and the counter gets a single charge.
        kid.OnStandingOnObject(LevelScene.PlateA.gameObject);
        play.Seconds(0.5f);
        Assert.Equal(1, a);
        Assert.Equal(1, b);
        Assert.Equal(1, LevelScene.Counter.GetCurrentCharge());
    }
}
