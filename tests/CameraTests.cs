/*
 * Drives the kid through a test level by stepping frames or seconds of play and asserting
 * positions, states and events. It covers the follow camera's dead zone and rooting, camera zone
 * triggers and the fail-and-respawn cycle, a camera mover whose move is replaced, layer culling,
 * vertex-colour lights, and the kid's ladder, step, raft, ledge and feeler handling. WalkTo gives
 * the kid's controller a freshly made target object as its destination, while Place sets position
 * and facing directly without walking. Most tests start from Level. The fail, zone-reset, layer
 * and vertex-colour tests use KidCoreTests.Level with the spider left on, and the mover test
 * builds its own scene through Engine.BuildScene.
 */
using System.Collections.Generic;
using System.Reflection;
using PrineVia;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>Follow camera, camera zones, fail and respawn, ladders, climbing, platforms.</summary>
public class CameraTests
{
    static Transform Target(Vector3 position)
    {
        Transform t = new GameObject("Target").transform;
        t.position = position;
        return t;
    }

    static void Place(Vector3 position, Vector3 facing)
    {
        Kid.instance.transform.position = position;
        Kid.instance.transform.rotation = Quaternion.LookRotation(facing);
    }

    /// <summary>
    /// Each call leaves a new "Target" object in the scene. The false and 0.2 arguments are passed
    /// through to the controller as they stand.
    /// </summary>
    static void WalkTo(Vector3 position) => Kid.instance.Controller.SetDestinationTransform(Target(position), false, 0.2f);

    /// <summary>
    /// The position is read on each use, so a copy saved in a local is a fixed baseline to compare
    /// later readings against.
    /// </summary>
    static Vector3 Camera => ThirdPersonFollowCamera.instance.transform.position;

    /// <summary>The level with zone A's spider (which patrols across z 5.5) kept out of the walks.</summary>
    static Play Level()
    {
        Play play = KidCoreTests.Level();
        GameObject.Find("Spider").SetActive(false);
        return play;
    }

    [Fact]
    public void TheCameraFollowsTheKidOnceItLeavesTheDeadZoneAndNotWhileRooted()
    {
        using Play play = Level();
        // One second of play comes before the baseline. A one-unit walk must then move the camera
        // by less than 0.05, which shows the dead zone.
        play.Seconds(1f);
        Vector3 before = Camera;
        WalkTo(Kid.instance.transform.position + new Vector3(0f, 0f, 1f));
        play.Seconds(2f);
        Assert.True(Vector3.Distance(before, Camera) < 0.05f);

        ThirdPersonFollowCamera.instance.SetRooted(true);
        // While the camera is rooted, the kid gets past z 6 on its way to z 7, yet the camera must
        // stay within 0.05 of the baseline.
        WalkTo(new Vector3(0f, 0f, 7f));
        play.Seconds(5f);
        Assert.True(Kid.instance.transform.position.z > 6f);
        Assert.True(Vector3.Distance(before, Camera) < 0.05f);

        ThirdPersonFollowCamera.instance.SetRooted(false);
        // Once unrooted, the camera must within 4 seconds gain more than 2 units in z while
        // keeping the baseline's x to one decimal place.
        play.Seconds(4f);
        Assert.True(Camera.z > before.z + 2f);
        Assert.Equal(before.x, Camera.x, 1);

        // A camera let move again follows again.
        ThirdPersonFollowCamera.instance.SetCameraCanMove(false);
        ThirdPersonFollowCamera.instance.SetCameraCanMove(true);
        // The baseline is taken again, because the camera has already moved.
        before = Camera;
        WalkTo(new Vector3(0f, 0f, 12f));
        play.Seconds(4f);
        Assert.True(Camera.z > before.z + 2f);
    }

    [Fact]
    public void WalkingIntoAZoneTriggerTakesTheKidToThePairedZoneAndFailReturnsItThere()
    {
        using Play play = Level();
        List<CameraZone> changes = new List<CameraZone>();
        CameraZoneManager.OnZoneChanged += changes.Add;
        CameraZone b = LevelScene.ZoneB.GetComponent<CameraZone>();
        WalkTo(new Vector3(-8f, 0f, 20f));
        bool controlTaken = false, faded = false;
        // The walk to (-8, 0, 20) must carry the kid into zone A's trigger. The loop steps at most
        // 60 × 20 frames and stops as soon as zone B is current. It records whether control was
        // taken away and whether a fade ran at any frame, since both states are passing and a
        // single check at the end would miss them.
        for (int i = 0; i < 60 * 20 && CameraZoneManager.instance.GetCurrentZone() != b; i++)
        {
            play.Frames(1);
            controlTaken |= !PlayerInput.instance.HasControl();
            faded |= TBFade.IsFading();
        }
        CameraZoneManager.OnZoneChanged -= changes.Add;
        Assert.True(controlTaken && faded);
        // Exactly one zone change, to B, must be reported. Zone A's object is then inactive and
        // the kid has been moved beyond x 39.
        Assert.Equal(new[] { b }, changes);
        Assert.False(LevelScene.ZoneA.gameObject.activeSelf);
        Assert.True(Kid.instance.transform.position.x > 39f);
        play.Seconds(6f);
        Assert.True(PlayerInput.instance.HasControl());
        // Six seconds later, control is back and the kid stands within 0.3 of (40, 0, 8.5).
        Assert.True(Vector3.Distance(Kid.instance.transform.position, new Vector3(40f, 0f, 8.5f)) < 0.3f);

        // Failing now puts the kid back at the entrance of the trigger it last walked out of.
        WalkTo(new Vector3(42f, 0f, 14f));
        play.Seconds(2f);
        Kid.instance.Fail();
        play.Seconds(4f);
        // The 0.05 tolerance, tighter than the 0.3 used above, requires the respawn to place the
        // kid on (40, 0, 8.5) itself.
        Assert.True(Vector3.Distance(Kid.instance.transform.position, new Vector3(40f, 0f, 8.5f)) < 0.05f);
        Assert.True(PlayerInput.instance.HasControl());
    }

    [Fact]
    public void FailFadesOutPutsTheKidBackResetsTheZoneAndGivesControlBack()
    {
        using Play play = KidCoreTests.Level();
        Vector3 start = Kid.instance.transform.position;
        Vector3 slabStart = LevelScene.Slab.transform.position;
        LevelScene.Slab.transform.position += Vector3.right;
        int fails = 0;
        // The handler is kept in a local so that the same delegate can be removed from the static
        // OnFail before the asserts.
        Kid.ProgressEvent onFail = () => fails++;
        Kid.OnFail += onFail;
        WalkTo(new Vector3(2f, 0f, 3f));
        play.Seconds(1f);

        Kid.instance.Fail();
        // Timeline after Fail: two frames in, input control and the walk destination are gone.
        // After 1.2 seconds more a fade is running. After 1 second more, OnFail has fired once and
        // both the kid and the slab, which was pushed one unit right, are back at their start.
        // After 1.5 seconds more, the fade is over and control is back.
        play.Frames(2);
        Assert.False(PlayerInput.instance.HasControl());
        Assert.False(Kid.instance.Controller.HasDestinationTransform());
        play.Seconds(1.2f);
        Assert.True(TBFade.IsFading());
        play.Seconds(1f);
        Kid.OnFail -= onFail;
        Assert.Equal(1, fails);
        Assert.True(Vector3.Distance(start, Kid.instance.transform.position) < 0.01f);
        Assert.True(Vector3.Distance(slabStart, LevelScene.Slab.transform.position) < 0.01f);
        play.Seconds(1.5f);
        Assert.False(TBFade.IsFading());
        Assert.True(PlayerInput.instance.HasControl());
    }

    [Fact]
    public void OnlyTheCurrentZoneWhileEnabledResetsOnFail()
    {
        using Play play = KidCoreTests.Level();
        Transform slab = LevelScene.Slab.transform;
        Vector3 start = slab.position;
        LevelScene.ZoneA.gameObject.SetActive(false);
        slab.position += Vector3.right;
        Kid.instance.Fail();
        play.Seconds(3f);
        // With zone A's object inactive, a fail must leave the pushed slab exactly where it is.
        // After reactivation, a fail must return it to within 0.01 of its start.
        Assert.Equal(start + Vector3.right, slab.position);

        LevelScene.ZoneA.gameObject.SetActive(true);
        Kid.instance.Fail();
        play.Seconds(3f);
        Assert.True(Vector3.Distance(start, slab.position) < 0.01f);
    }

    [Fact]
    public void ANewGlideOfTheCameraMoverReplacesTheOldAndANewMoveKeepsItsSpeed()
    {
        using Play play = new Play();
        MoveToDestinationCamera mover = null;
        // Load runs this hook while building the scene. The hook adds the mover to the camera rig
        // with a linear curve from 0 to 1 and hands it back through the captured local.
        Engine.BuildScene = scene =>
        {
            mover = Scenes.CameraRig().gameObject.AddComponent<MoveToDestinationCamera>();
            mover.movementCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        };
        play.Load("Clearing");
        Transform rig = TBCameraRig.instance.transform;
        int reached = 0;
        MoveToDestinationCamera.OnDestinationReached += () => reached++;
        mover.movementType = MoveToDestinationCamera.MovementTypes.NodeSmoothMove;
        mover.MoveToDestination(new Vector3(0f, 0f, 10f));
        play.Seconds(0.5f);
        // NodeSmoothMove: the move to z 10 is replaced after 0.5 seconds by a move to z -20. 1.5
        // seconds on, no arrival has been reported and the mover is still moving. 3 seconds later
        // exactly one arrival has been reported and the rig sits exactly at (0, 0, -20), so the
        // replaced move never reported an arrival of its own.
        mover.MoveToDestination(new Vector3(0f, 0f, -20f));
        play.Seconds(1.5f);
        Assert.Equal(0, reached);
        Assert.True(mover.IsMoving());
        play.Seconds(3f);
        Assert.Equal(1, reached);
        Assert.Equal(new Vector3(0f, 0f, -20f), rig.position);

        mover.movementType = MoveToDestinationCamera.MovementTypes.FreeMove;
        mover.MoveToDestination(new Vector3(0f, 0f, 100f));
        play.Seconds(0.5f);
        float z = rig.position.z;
        // FreeMove: the rig is retargeted half a second into a move. It must already gain more
        // than 0.1 in z on the very next frame, so the new move keeps the speed reached instead of
        // starting from rest.
        mover.MoveToDestination(new Vector3(0f, 0f, 200f));
        play.Frames(1);
        Assert.True(rig.position.z - z > 0.1f);
    }

    [Fact]
    public void LayerCullingPausesWhileDisabledAndSetsTheLayerAgainOnEnable()
    {
        using Play play = KidCoreTests.Level();
        GameObject rock = new GameObject("Rock");
        rock.layer = 9;
        rock.transform.position = TBCameraRig.instance.GetTBCenter().position + new Vector3(0f, 0f, 41f);
        ObjectLayerCull cull = rock.AddComponent<ObjectLayerCull>();
        cull.litLayer = new SingleUnityLayer();
        cull.litLayer.Set(9);
        cull.unlitLayer = new SingleUnityLayer();
        cull.unlitLayer.Set(20);
        // The rock starts 41 units ahead of the rig centre in z. One frame after the cull
        // component is added, it must have switched from lit layer 9 to unlit layer 20.
        play.Frames(1);
        Assert.Equal(20, rock.layer);

        cull.enabled = false;
        rock.transform.position -= new Vector3(0f, 0f, 2f);
        play.Seconds(3.5f);
        // The rock is moved 2 units closer while the component is disabled, and it must stay on
        // layer 20 through 3.5 seconds. Enabling the component must then set layer 9 within one
        // frame.
        Assert.Equal(20, rock.layer);
        cull.enabled = true;
        play.Frames(1);
        Assert.Equal(9, rock.layer);
    }

    [Fact]
    public void AVertexColourReceiverFollowsOnlyTheLastLightSetOnIt()
    {
        using Play play = KidCoreTests.Level();
        GameObject rock = new GameObject("MossyRock");
        rock.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero } };
        rock.AddComponent<VertexColorChanger>();
        rock.AddComponent<VertexColorLightReceiver>();
        VertexColorLight Light(float height)
        {
            VertexColorLight l = new GameObject("Firefly").AddComponent<VertexColorLight>();
            l.lightColor = Color.yellow;
            l.transform.position = new Vector3(0f, height, 0f);
            // One frame is stepped after each light is made, before the caller moves it or makes
            // the next light.
            play.Frames(1);
            return l;
        }
        VertexColorLight first = Light(1f);
        Light(4f);
        first.transform.position = new Vector3(0f, 2f, 0f);
        play.Frames(1);
        // The first light, at height 1, was moved to height 2 after the second light was made at
        // height 4. The vertex must hold white lerped toward yellow by 1 − 16/25 = 0.36, a value
        // that does not depend on where the first light now is.
        Assert.Equal(Color.Lerp(Color.white, Color.yellow, 1f - 16f / 25f), rock.GetComponent<MeshFilter>().mesh.colors[0]);
    }

    [Fact]
    public void TheKidWalksToTheLadderAndClimbsItToTheTop()
    {
        using Play play = Level();
        Place(new Vector3(3f, 0f, 27f), Vector3.right);
        WalkTo(new Vector3(7.5f, 3f, 27f));
        bool onLadder = false;
        // Twelve seconds of single frames. The kid, starting at (3, 0, 27) and facing +x, must
        // have been on the ladder at some frame and be off it at the end, at height 3 to one
        // decimal place and beyond x 5.2.
        for (int i = 0; i < 60 * 12; i++)
        {
            play.Frames(1);
            onLadder |= Kid.instance.Controller.IsOnLadder();
        }
        Assert.True(onLadder);
        Assert.False(Kid.instance.Controller.IsOnLadder());
        Assert.Equal(3f, Kid.instance.transform.position.y, 1);
        Assert.True(Kid.instance.transform.position.x > 5.2f);
    }

    [Fact]
    public void AStepIsClimbedByItsHeightClass()
    {
        using Play play = Level();
        Animator anim = Kid.instance.GetComponent<Animator>();
        // The step is 0.8 high: a medium climb.
        Place(new Vector3(4f, 0f, 17f), Vector3.forward);
        WalkTo(new Vector3(4f, 0.8f, 20f));
        // After five seconds, the animator's climb height integer must hold Medium and the kid
        // must stand on top of the step at 0.8.
        play.Seconds(5f);
        Assert.Equal((int)ClimbHeights.Medium, anim.GetInteger(KidAnimHashIDs.climbHeightInt));
        Assert.Equal(0.8f, Kid.instance.transform.position.y, 1);
    }

    [Fact]
    public void StandingOnTheRaftRaisesItsEventsAndParentsTheKid()
    {
        using Play play = Level();
        GameObject raft = GameObject.Find("Raft");
        KidStandingOnPlatformEvent events = raft.GetComponent<KidStandingOnPlatformEvent>();
        int stood = 0, left = 0;
        events.OnKidStandOnObject.AddListener(() => stood++);
        events.OnKidLeaveObject.AddListener(() => left++);
        Place(new Vector3(0f, 0f, 17f), Vector3.forward);
        WalkTo(new Vector3(0f, 0.2f, 20f));
        play.Seconds(4f);
        // The stand event must fire once and the kid must become the raft's child. Moving the raft
        // one unit right then carries the kid from x 0 to x 1 without a frame being stepped.
        Assert.Equal(1, stood);
        Assert.Same(raft.transform, Kid.instance.transform.parent);
        raft.transform.position += Vector3.right;
        Assert.Equal(1f, Kid.instance.transform.position.x, 1);
        WalkTo(new Vector3(1f, 0f, 23.5f));
        play.Seconds(4f);
        // Walking off to (1, 0, 23.5) must raise the leave event exactly once.
        Assert.Equal(1, left);
    }

    [Fact]
    public void AGapTheFeelersMarkAsALedgeStopsTheKidAtTheEdge()
    {
        using Play play = Level();
        Place(new Vector3(8f, 0f, 23f), Vector3.right);
        WalkTo(new Vector3(13f, 0f, 23f));
        play.Seconds(5f);
        // Walking +x from x 8 toward x 13, the kid must stop with x between 9 and 10, still at
        // ground height, and keep its destination. The kid waits at the edge rather than dropping
        // the walk or finishing it.
        Assert.InRange(Kid.instance.transform.position.x, 9f, 10f);
        Assert.Equal(0f, Kid.instance.transform.position.y, 2);
        Assert.True(Kid.instance.Controller.HasDestinationTransform());
    }

    [Fact]
    public void FeelersClassifyWhatLiesAhead()
    {
        using Play play = Level();
        KidController c = Kid.instance.Controller;
        // The private _feeler list is read by reflection. For its first entry, Ahead calls
        // UpdateFeeler and reads state's text right after each Place, so no frame passes between
        // placing and classifying.
        FieldInfo feelers = typeof(BaseCharacterController).GetField("_feeler", BindingFlags.NonPublic | BindingFlags.Instance);
        string Ahead(Vector3 at, Vector3 facing)
        {
            Place(at, facing);
            object f = ((System.Collections.IList)feelers.GetValue(c))[0];
            f.GetType().GetMethod("UpdateFeeler").Invoke(f, null);
            return f.GetType().GetProperty("state").GetValue(f).ToString();
        }
        Assert.Equal("normal", Ahead(new Vector3(0f, 0f, 16f), Vector3.forward));
        Assert.Equal("jump", Ahead(new Vector3(4f, 0f, 18.95f), Vector3.forward));
        Assert.Equal("wall", Ahead(new Vector3(4.8f, 0f, 27f), Vector3.right));
        Assert.Equal("ledge", Ahead(new Vector3(9.8f, 0f, 23f), Vector3.right));
        Assert.Equal("drop", Ahead(new Vector3(4f, 0.8f, 20.5f), Vector3.forward));
        GameObject step = GameObject.Find("Step");
        step.layer = LevelScene.NoWalkLayer;
        // The same step in front of (4, 0, 18.95) is classified by its layer: the level's
        // NoWalkLayer reads as a ledge, noClimb as a wall, and obstacles as a jump again.
        Assert.Equal("ledge", Ahead(new Vector3(4f, 0f, 18.95f), Vector3.forward));
        step.layer = Layers.noClimb;
        Assert.Equal("wall", Ahead(new Vector3(4f, 0f, 18.95f), Vector3.forward));
        step.layer = Layers.obstacles;
        Assert.Equal("jump", Ahead(new Vector3(4f, 0f, 18.95f), Vector3.forward));
    }

    [Fact]
    public void ClimbHeightsFollowTheirBands()
    {
        using Play play = Level();
        KidController c = Kid.instance.Controller;
        // 0.3 and 0.5 give Low, 0.9 Medium, 1.4 High and 2 Struggle, so the Low-to-Medium edge
        // lies above 0.5 and no higher than 0.9. The 0.8 step elsewhere in this class also reads
        // as Medium.
        Assert.Equal(ClimbHeights.Low, c.GetClimbHeightBasedOnValue(0.3f));
        Assert.Equal(ClimbHeights.Low, c.GetClimbHeightBasedOnValue(0.5f));
        Assert.Equal(ClimbHeights.Medium, c.GetClimbHeightBasedOnValue(0.9f));
        Assert.Equal(ClimbHeights.High, c.GetClimbHeightBasedOnValue(1.4f));
        Assert.Equal(ClimbHeights.Struggle, c.GetClimbHeightBasedOnValue(2f));
    }
}
