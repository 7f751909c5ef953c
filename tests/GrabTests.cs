/*
 * Plays the level's grabbable objects through text commands: aim sets the controller's yaw and
 * pitch, click grabs the handle under the reticle, and release lets go. Level loads Forest01 and
 * runs 2.5 seconds before any input. Aim turns a world point into yaw and pitch relative to the
 * camera rig. Drag chains an aim at a handle, a click and a second aim offset from the handle.
 * Assertions read positions, goal progress, rotation amounts, reticle state and exact log lines
 * captured per test instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using PrineVia;
using UnityEngine;
using Xunit;

/// <summary>
/// The objects the player grabs in the level (tests/Level/LevelGrabObjects.cs), played with the
/// controller as the player does: aim at a handle, click, move the aim, release.
/// </summary>
public class GrabTests : IDisposable
{
    /// <summary>
    /// Holds whole log lines; Logged needs an exact line match, not a prefix.
    /// </summary>
    readonly List<string> _log = new List<string>();

    public GrabTests() { Application.logMessageReceived += OnLog; }

    public void Dispose() { Application.logMessageReceived -= OnLog; }

    void OnLog(string message, string stack, LogType type) { _log.Add(message); }

    /// <summary>
    /// Each test gets a new Forest01 session; 2.5 seconds of play run before the test sends any
    /// input.
    /// </summary>
    static Play Level()
    {
        Play play = new Play();
        play.Load("Forest01");
        play.Seconds(2.5f);
        return play;
    }

    /// <summary>Points the controller at a world point; the arm model moves the ray's origin with the aim, so twice.</summary>
    static void Aim(Vector3 target)
    {
        // Each pass recomputes the angles from the controller's current position, so the second
        // pass corrects for the origin shift caused by the first aim.
        for (int i = 0; i < 2; i++)
        {
            // The direction from the controller to the target, put into the camera rig's local
            // frame by undoing the rig's rotation.
            Vector3 d = Quaternion.Inverse(TBCameraRig.instance.transform.rotation) * (target - PlayerInput.instance.transform.position);
            // Yaw is the angle about y from +z toward +x; a local direction of (1, 0, 1) gives 45
            // degrees.
            float yaw = Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg;
            // Pitch is the elevation above the horizontal plane; (0, 1, 1) gives atan2(1, 1), 45
            // degrees.
            float pitch = Mathf.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg;
            // Invariant culture writes decimals with a period whatever the machine's locale.
            Commands.Run(string.Format(CultureInfo.InvariantCulture, "aim {0} {1}", yaw, pitch));
        }
    }

    /// <summary>
    /// Returns the first Handle found on the object or its children; an object with several handles
    /// yields whichever GetComponentInChildren meets first.
    /// </summary>
    static Handle HandleOf(PlayerInteractiveObject o) { return o.GetComponentInChildren<Handle>(); }

    /// <summary>Aims at the object's handle, clicks, then holds the aim at handle + offset for a while.</summary>
    static void Drag(Play play, PlayerInteractiveObject o, Vector3 offset, float seconds)
    {
        // The handle position is taken before the click, so the offset is measured from where the
        // handle started, not from where the drag moves it.
        Vector3 h = HandleOf(o).transform.position;
        Aim(h);
        // Frames between the aim, the click and the second aim let the game loop process each
        // input before the next arrives.
        play.Frames(5);
        Commands.Run("click");
        play.Frames(2);
        Aim(h + offset);
        play.Seconds(seconds);
    }

    static void Release(Play play, float seconds = 1.5f)
    {
        Commands.Run("release");
        play.Seconds(seconds);
    }

    /// <summary>
    /// Exact match; a line with extra text after it does not count.
    /// </summary>
    bool Logged(string line) { return _log.Contains(line); }

    [Fact]
    public void HoveringAHandleHighlightsItAndTurnsTheReticleIntoTheHand()
    {
        using Play play = Level();
        PlayerMover slab = LevelScene.Slab;
        MeshRenderer handle = HandleOf(slab).GetComponent<MeshRenderer>();
        Material normal = handle.sharedMaterial;
        HandleArt art = HandleOf(slab).GetComponentInChildren<HandleArt>(true);
        Assert.False(art.gameObject.activeSelf);

        Aim(HandleOf(slab).transform.position);
        play.Seconds(0.5f);
        Assert.Same(slab, ReticleManager.instance.GetHoveredInteractiveObject());
        // Hovering also makes this handle the slab's closest handle. Aiming away at (0, 0, 20)
        // clears it to null and restores the original shared material.
        Assert.Same(HandleOf(slab), slab.GetClosestHandle());
        Assert.Equal(Reticle.ReticleInteractionType.Hand, ReticleManager.instance.GetActiveReticleType());
        Assert.True(art.gameObject.activeSelf);
        Assert.NotSame(normal, handle.sharedMaterial);
        // Emissive value compared to two decimal places.
        Assert.Equal(1f, handle.sharedMaterial.GetFloat(HandAnimHashIDs.shaderEmissiveProperty), 2);

        Aim(new Vector3(0f, 0f, 20f));
        play.Seconds(0.5f);
        Assert.Null(slab.GetClosestHandle());
        Assert.Same(normal, handle.sharedMaterial);
    }

    [Fact]
    public void DraggingTheSlabMovesItAlongItsAxisToItsLimitAndCompletesIt()
    {
        using Play play = Level();
        PlayerMover slab = LevelScene.Slab;
        Vector3 start = slab.transform.position;
        int completed = 0;
        slab.OnInteractionComplete += () => completed++;

        // A pull of (4, 0, 1) overshoots the slab's travel; it ends exactly 2 units right of its
        // start, so only movement along its x axis counts.
        Drag(play, slab, new Vector3(4f, 0f, 1f), 3f);
        Assert.Equal(start + Vector3.right * 2f, slab.transform.position);
        Assert.True(Logged("MasterAudio: play 'mvr_stone_loop' following StoneSlab"));
        // Completion is raised once on reaching the limit while still held; releasing does not
        // raise it again.
        Assert.Equal(1, completed);

        Release(play);
        Assert.True(Logged("MasterAudio: play 'mvr_stone_stop' at StoneSlab"));
        Assert.Null(ReticleManager.instance.GetSelectedInteractiveObject());
        Assert.True(slab.CanBeSelected());
        Assert.Equal(1, completed);
    }

    [Fact]
    public void TheSlabStaysBetweenItsEndsAndSettlesOnTheNearerOne()
    {
        using Play play = Level();
        PlayerMover slab = LevelScene.Slab;
        Vector3 start = slab.transform.position;
        // Pulling left, past the start end, leaves the slab exactly at its start.
        Drag(play, slab, Vector3.left * 3f, 1f);
        Assert.Equal(start, slab.transform.position);

        // A short pull leaves it nearer the start: on release it slides back, incomplete.
        Aim(HandleOf(slab).transform.position + Vector3.right * 0.8f);
        play.Seconds(1f);
        float moved = slab.transform.position.x - start.x;
        // Progress is the distance moved over the 2 unit travel: a move of 0.6 gives 0.3. A move
        // under 1 unit is nearer the start, so on release progress returns to 0.
        Assert.InRange(moved, 0.3f, 0.99f);
        Assert.Equal(moved / 2f, slab.GetComponent<Goal>().GetProgress(0), 2);
        Release(play);
        Assert.Equal(start, slab.transform.position);
        Assert.Equal(0f, slab.GetComponent<Goal>().GetProgress(0));
    }

    [Fact]
    public void TheBridgeFollowsTheSlabsProgressAndTheCrateAndTheKidRideOnIt()
    {
        using Play play = Level();
        PlayerMover slab = LevelScene.Slab;
        Transform crate = GameObject.Find("Crate").transform, bridge = GameObject.Find("Bridge").transform;
        Transform kid = Kid.instance.transform;
        // Puts the kid on top of the slab, off its center, and waits 0.5 seconds for the ground
        // check to report the slab.
        kid.position = slab.transform.position + new Vector3(-0.45f, 0.25f, 0.45f);
        play.Seconds(0.5f);
        Assert.Same(slab.gameObject, Kid.instance.Controller.GetCurrentGroundObject());
        Vector3 kidStart = kid.position, crateStart = crate.position, slabStart = slab.transform.position;

        Drag(play, slab, Vector3.right * 0.8f, 0.5f);
        float moved = slab.transform.position.x - slabStart.x;
        Assert.InRange(moved, 0.2f, 1.9f);
        // The bridge rises from -0.5 by half the slab's progress: a 1 unit move is progress 0.5,
        // putting the bridge at -0.25.
        Assert.Equal(-0.5f + 0.5f * moved / 2f, bridge.localPosition.y, 3);
        // Crate and kid follow the slab's x exactly while it is dragged, and the crate is parented
        // to the slab during the drag.
        Assert.Equal(crateStart.x + moved, crate.position.x, 3);
        Assert.Equal(kidStart.x + moved, kid.position.x, 3);
        Assert.Same(slab.transform, crate.parent);

        Release(play);
        // After release the crate is back under ZoneA, the kid has no parent, and the bridge's y
        // is back at -0.5.
        Assert.Same(LevelScene.ZoneA, crate.parent);
        Assert.Null(kid.parent);
        Assert.Equal(-0.5f, bridge.localPosition.y, 3);
    }

    [Fact]
    public void TheCrankTurnsOnlyWithinItsRangeCompletesAndTurnsTheGear()
    {
        using Play play = Level();
        PlayerRotator crank = LevelScene.Crank;
        Transform gear = GameObject.Find("Gear").transform;
        // The handle sits on the crank's near side; pulling it right would turn below the minimum 0.
        Drag(play, crank, Vector3.right * 1.5f, 1f);
        Assert.Equal(0f, crank.GetRotationAmount());

        // Pulling 1.5 left and 1.5 forward swings the handle a quarter turn: the crank reads 90,
        // its y angle is 90, and the gear's z is 180, twice the crank's angle.
        Aim(HandleOf(crank).transform.position + Vector3.left * 1.5f + Vector3.forward * 1.5f);
        play.Seconds(1.5f);
        Assert.Equal(90f, crank.GetRotationAmount(), 1);
        Assert.Equal(90f, crank.transform.eulerAngles.y, 1);
        Assert.Equal(180f, gear.eulerAngles.z, 1);
        Assert.True(Logged("MasterAudio: play 'mvr_wood_loop' following Crank"));
        Release(play);
        // Releasing at 90 logs the lock message and leaves y at 90.
        Assert.True(Logged("Locked into place!"));
        Assert.Equal(90f, crank.transform.eulerAngles.y, 2);
    }

    [Fact]
    public void ReleasedPartWayTheCrankSettlesOnTheNearestStop()
    {
        using Play play = Level();
        PlayerRotator crank = LevelScene.Crank;
        Drag(play, crank, Vector3.left * 0.4f, 0.5f);
        // A 0.4 pull turns it between 5 and 44 degrees, short of 45, half the 90 degree range, and
        // release settles it back to 0.
        Assert.InRange(crank.GetRotationAmount(), 5f, 44f);
        Release(play);
        Assert.Equal(0f, crank.GetRotationAmount(), 2);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, crank.transform.rotation), 1);
    }

    /// <summary>A copy of the crank, built with these limits and four stops (the crank itself is put away).</summary>
    static PlayerRotator CrankWithFourStops(float min, float max)
    {
        // The level crank is edited and then deactivated before Instantiate, so the copy is
        // created inactive with these values and only runs once it is activated; the inactive
        // original stays out of the way.
        PlayerRotator crank = LevelScene.Crank;
        crank.rotationParameters.minRotationAmount = min;
        crank.rotationParameters.maxRotationAmount = max;
        crank.lockableOrientationsCount = 4;
        // One settle event slot per stop, matching lockableOrientationsCount.
        crank.OnOrientationSettled = new PlayerRotator.InteractionEvent[4];
        crank.completable = false;
        crank.gameObject.SetActive(false);
        GameObject copy = UnityEngine.Object.Instantiate(crank.gameObject, crank.transform.parent);
        copy.SetActive(true);
        return copy.GetComponent<PlayerRotator>();
    }

    /// <summary>Turns the rotator's handle to this angle about y and lets it go.</summary>
    static void TurnAndRelease(Play play, PlayerRotator rotator, float degrees)
    {
        // The pivot is the rotator's center raised to the handle's height, so the swing stays in a
        // horizontal plane.
        Vector3 handle = HandleOf(rotator).transform.position, pivot = new Vector3(rotator.transform.position.x, handle.y, rotator.transform.position.z);
        // The target is the pivot-to-handle direction turned by degrees about y and placed 1.5
        // from the pivot; subtracting the handle gives the offset that Drag adds back.
        Drag(play, rotator, pivot + Quaternion.AngleAxis(degrees, Vector3.up) * (handle - pivot).normalized * 1.5f - handle, 2f);
        Release(play);
    }

    [Fact]
    public void FourStopsBetweenZeroAndALimitAreEvenlySpacedAndAFreeTurnHasFourStopsAQuarterApart()
    {
        // Each case loads its own level, because CrankWithFourStops changes and hides the level
        // crank.
        using (Play play = Level())
        {
            // 0 to 90 with four stops: 0, 30, 60 and 90.
            PlayerRotator crank = CrankWithFourStops(0f, 90f);
            // Four stops over 0 to 90 are 90 / (4 - 1) = 30 apart; 35 is nearer 30 than 60, so it
            // settles on 30.
            TurnAndRelease(play, crank, 35f);
            Assert.Equal(30f, crank.GetRotationAmount(), 1);
        }
        using (Play play = Level())
        {
            // Free to turn with four stops: 0, 90, 180 and 270.
            PlayerRotator crank = CrankWithFourStops(float.NegativeInfinity, float.PositiveInfinity);
            // With no limits the four stops split 360 into 90 degree steps; 100 is nearer 90 than
            // 180.
            TurnAndRelease(play, crank, 100f);
            Assert.Equal(90f, crank.GetRotationAmount(), 1);
        }
    }

    [Fact]
    public void TheLockedGateCannotBeGrabbedUntilTheCrankUnlocksIt()
    {
        using Play play = Level();
        PlayerMover gate = LevelScene.Gate;
        Vector3 start = gate.transform.position;
        // Not selectable at the start, so clicking its handle selects nothing and the gate stays
        // put.
        Assert.False(gate.CanBeSelected());
        Drag(play, gate, Vector3.up * 1f, 1f);
        Assert.Null(ReticleManager.instance.GetSelectedInteractiveObject());
        Assert.Equal(start, gate.transform.position);
        Release(play, 0.2f);

        // The same quarter-turn crank drag used in the crank test unlocks the gate on release;
        // after that an upward drag raises it by more than 0.3.
        Drag(play, LevelScene.Crank, Vector3.left * 1.5f + Vector3.forward * 1.5f, 1.5f);
        Release(play);
        Assert.True(gate.CanBeSelected());
        Assert.True(Logged("MasterAudio: play 'handle_wood_unlocking' at Gate"));
        Drag(play, gate, Vector3.up * 1f, 1f);
        Assert.True(gate.transform.position.y > start.y + 0.3f);
    }

    [Fact]
    public void TheKidStandingInTheLockZoneLocksTheSlab()
    {
        using Play play = Level();
        // Clicking the ground at (-1, 0, -2) and holding for 2.5 seconds is the step after which
        // the slab must report itself locked.
        Aim(new Vector3(-1f, 0f, -2f));
        Commands.Run("click");
        play.Seconds(2.5f);
        Release(play, 0.5f);
        Assert.True(Logged("StoneSlab locked"));
        Assert.False(LevelScene.Slab.CanBeSelected());
        Drag(play, LevelScene.Slab, Vector3.right, 0.5f);
        Assert.Null(ReticleManager.instance.GetSelectedInteractiveObject());
        Release(play, 0.2f);

        // Clicking (0.5, 0, 0) for 2 seconds is the step after which the slab must report itself
        // unlocked and selectable again.
        Aim(new Vector3(0.5f, 0f, 0f));
        Commands.Run("click");
        play.Seconds(2f);
        Release(play, 0.5f);
        Assert.True(Logged("StoneSlab unlocked"));
        Assert.True(LevelScene.Slab.CanBeSelected());
    }

    [Fact]
    public void TheCartRunsAlongItsTrackOntoTheNextAndSettlesAtTheEnd()
    {
        using Play play = Level();
        PlayerSplineMover cart = LevelScene.Cart;
        int settled = 0;
        // Counts settles at the first lockable location; exactly one is expected after release at
        // the track end.
        cart.lockableLocations[0].OnPositionSettled += () => settled++;
        // A zero-offset drag only grabs the cart; the aims that follow steer it along the track.
        Drag(play, cart, Vector3.zero, 0.1f);
        // After 2.2 seconds aimed here the cart must be on track index 1; the next aim brings
        // progress above 0.83, and release settles it at 1 at (2, 0, -2.5).
        Aim(new Vector3(4f, 0.55f, -1.5f));
        play.Seconds(2.2f);
        Assert.Equal(1, cart.GetCurrentTrack().index);
        Aim(new Vector3(6f, 0.55f, 1.5f));
        play.Seconds(1.5f);
        Assert.InRange(cart.GetSplineProgress(), 0.83f, 1f);
        Release(play);
        Assert.Equal(1f, cart.GetSplineProgress());
        Assert.Equal(new Vector3(2f, 0f, -2.5f), cart.transform.position);
        Assert.Equal(1, settled);
    }

    [Fact]
    public void TheCartIsDraggedAtTheDragSpeedAndStaysWhereReleasedOutsideALockWindow()
    {
        using Play play = Level();
        PlayerSplineMover cart = LevelScene.Cart;
        // With the reticle 5 or more ahead the drag is at full speed: 1.75 units a second on a 4-unit track.
        Drag(play, cart, Vector3.zero, 0.1f);
        Aim(new Vector3(4f, 0.55f, -4.5f));
        float before = cart.GetSplineProgress();
        play.Seconds(0.5f);
        // Progress is distance over track length: 1.75 units a second for 0.5 seconds is 0.875
        // units, and 0.875 / 4 is about 0.219.
        Assert.Equal(1.75f * 0.5f / 4f, cart.GetSplineProgress() - before, 2);
        Release(play);
        // Released between 0.4 and 0.7, it must still be on track 0 with progress in that range.
        Assert.Equal(0, cart.GetCurrentTrack().index);
        Assert.InRange(cart.GetSplineProgress(), 0.4f, 0.7f);
    }

    [Fact]
    public void TheBarrelIsDraggedOnTheGroundAndDroppedBackToItsHeight()
    {
        using Play play = Level();
        PlayerGroundMover barrel = LevelScene.Barrel;
        Vector3 start = barrel.transform.position;
        // Its drag plane lies 0.5 above the handle (a medium weight).
        Drag(play, barrel, new Vector3(1.5f, 0.5f, 1f), 1.5f);
        Vector3 moved = barrel.transform.position - start;
        Assert.True(moved.x > 0.5f && moved.z > 0.3f);
        // The rigidbody is non-kinematic while dragged and kinematic again after release, with y
        // back at its start to three decimals.
        Assert.False(barrel.GetComponent<Rigidbody>().isKinematic);
        Release(play);
        Assert.True(barrel.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(start.y, barrel.transform.position.y, 3);
        Assert.True(barrel.CanBeSelected());
    }

    [Fact]
    public void PullingTheNudgeHandleUpNudgesTheKid()
    {
        using Play play = Level();
        Animator kidAnimator = Kid.instance.GetComponentInChildren<Animator>();
        // A 1.5 pull up is not enough; aiming 3.5 above the handle must add the nudge trigger to
        // the kid animator's recorded triggers.
        Drag(play, LevelScene.NudgeSpot, Vector3.up * 1.5f, 0.5f);
        Assert.DoesNotContain(KidAnimHashIDs.nudgeTrigger, kidAnimator.standInTriggersSet);
        Aim(HandleOf(LevelScene.NudgeSpot).transform.position + Vector3.up * 3.5f);
        play.Seconds(0.5f);
        Assert.Contains(KidAnimHashIDs.nudgeTrigger, kidAnimator.standInTriggersSet);
    }

    [Fact]
    public void TheKidFailingPutsAMovedObjectBackAtItsStart()
    {
        using Play play = Level();
        PlayerMover slab = LevelScene.Slab;
        Vector3 start = slab.transform.position;
        Drag(play, slab, Vector3.right * 3f, 0.3f);
        // A short drag toward +3 and a quick release leave the slab off its start; after Kid.Fail
        // it must be back at its start within 3 seconds.
        Release(play, 0.1f);
        Assert.NotEqual(start, slab.transform.position);
        Kid.instance.Fail();
        play.Seconds(3f);
        Assert.Equal(start, slab.transform.position);
    }

    [Fact]
    public void AMoverWithAZeroStartOffsetSpringsBackAndIsResetToItsStart()
    {
        using Play play = Level();
        PlayerMover slab = LevelScene.Slab;
        // Offset start, elastic and a lockable count of -1 are set on the original, which is
        // deactivated before copying so the copy is built with them.
        slab.offsetStartPosition = true;
        slab.elastic = true;
        slab.lockablePositionsCount = -1;
        slab.gameObject.SetActive(false);
        PlayerMover copy = UnityEngine.Object.Instantiate(slab.gameObject, slab.transform.parent).GetComponent<PlayerMover>();
        copy.gameObject.SetActive(true);
        Vector3 start = copy.transform.position;
        play.Seconds(0.5f);

        Drag(play, copy, Vector3.right * 0.8f, 0.5f);
        Assert.True(copy.transform.position.x > start.x + 0.2f);
        // Two seconds after release the copy must be back at its start; a failure after a short
        // drag must also return it there.
        Release(play, 2f);
        Assert.Equal(start, copy.transform.position);

        Drag(play, copy, Vector3.right * 0.8f, 0.5f);
        Release(play, 0.1f);
        Kid.instance.Fail();
        play.Seconds(3f);
        Assert.Equal(start, copy.transform.position);
    }

    [Fact]
    public void AGrabWithTheWrongHandleTypeOrNoPowerLeftDoesNothing()
    {
        using Play play = Level();
        PlayerMover slab = LevelScene.Slab;
        Vector3 start = slab.transform.position;
        // With the handle's type set to Rotator, the grab selects nothing.
        HandleOf(slab).handleType = PlayerInteractiveObject.Type.Rotator;
        Drag(play, slab, Vector3.right * 2f, 0.5f);
        Assert.Null(ReticleManager.instance.GetSelectedInteractiveObject());
        Release(play, 0.2f);

        HandleOf(slab).handleType = PlayerInteractiveObject.Type.Mover;
        // With unlimited power off, the grab is refused at the level's starting power and no start
        // sound is logged; with power set to 1 the grab succeeds and leaves power at 0.
        ImaginationPower.instance.unlimited = false;
        Drag(play, slab, Vector3.right * 2f, 0.5f);
        Assert.Null(ReticleManager.instance.GetSelectedInteractiveObject());
        Assert.Equal(start, slab.transform.position);
        Assert.False(Logged("MasterAudio: play 'mvr_stone_start' at StoneSlab"));
        Release(play, 0.2f);

        ImaginationPower.instance.power = 1;
        Drag(play, slab, Vector3.right * 2f, 0.5f);
        Assert.Same(slab, ReticleManager.instance.GetSelectedInteractiveObject());
        Assert.Equal(0, ImaginationPower.instance.power);
    }

    [Fact]
    public void CompletionIsRaisedForEveryBuddyOnlyOnceAllAreComplete()
    {
        using Play play = Level();
        PlayerMover slab = LevelScene.Slab;
        PlayerRotator crank = LevelScene.Crank;
        // Each object names the other as a completion buddy. The slab completing alone raises
        // nothing; once the crank completes too, each object raises completion exactly once.
        slab.completionBuddies = new InteractiveObject[] { crank };
        crank.completionBuddies = new InteractiveObject[] { slab };
        int slabDone = 0, crankDone = 0;
        slab.OnInteractionComplete += () => slabDone++;
        crank.OnInteractionComplete += () => crankDone++;

        Drag(play, slab, Vector3.right * 4f, 3f);
        Release(play);
        Assert.Equal((0, 0), (slabDone, crankDone));
        Drag(play, crank, Vector3.left * 1.5f + Vector3.forward * 1.5f, 1.5f);
        Release(play);
        Assert.Equal((1, 1), (slabDone, crankDone));
    }
}
