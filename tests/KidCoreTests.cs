/*
 * Tests of the kid and reticle gameplay, run in a built level: each test loads a scene into a
 * Play, drives input through Commands and the controller orientation that Aim sets, advances time
 * with Frames or Seconds, then checks the singletons' state (reticle kind, kid position and
 * animator speed, game state) and the log. Log must be called before the actions whose messages a
 * test asserts, and Aim before a click, because the click acts on wherever the ray points. The
 * kid, reticle and input singletons are shared by every helper and test step.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using PrineVia;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

/// <summary>Gameplay core: the reticle, click to walk, the kid, the pause menu.</summary>
public class KidCoreTests
{
    /// <summary>Points the controller so the pointer ray from PlayerInput passes through target.</summary>
    internal static void Aim(Vector3 target)
    {
        // PlayerInput sits under the arm model, so its position can move when the orientation
        // changes; recomputing the direction on each of three passes lets the ray settle onto the
        // target.
        for (int i = 0; i < 3; i++)
        {
            Vector3 dir = target - PlayerInput.instance.transform.position;
            // The device orientation is relative to the camera rig, so the world look rotation is
            // brought into rig space by the rig's inverse rotation; with the rig turned 90° about
            // y, the device is turned back 90° to point the same way in the world.
            DeviceInput.Orientation = Quaternion.Inverse(TBCameraRig.instance.transform.rotation) * Quaternion.LookRotation(dir);
            // One frame per pass lets the arm model and PlayerInput move to the new orientation
            // before the next pass reads the position.
            Commands.Frames(1);
        }
    }

    public static List<string> Log()
    {
        List<string> lines = new List<string>();
        // The returned list keeps filling as later messages arrive, because the handler holds onto
        // it; only the message text is kept, not the stack or type.
        Application.logMessageReceived += (message, stack, type) => lines.Add(message);
        return lines;
    }

    public static Play Level() => PuzzleTests.Level("Forest01");

    /// <summary>
    /// The walk clip's root motion multiplies this value by KidWalkSpeed (1.5 m/s), so 0.3 is about
    /// 0.45 m/s.
    /// </summary>
    static float Speed() => Kid.instance.GetComponent<Animator>().GetFloat(KidAnimHashIDs.hMovementSpeedFloat);

    [Fact]
    public void HoldingTheClickOnTheGroundWalksTheKidThereAndReleaseStopsIt()
    {
        using Play play = Level();
        List<string> log = Log();
        Vector3 start = Kid.instance.transform.position;
        // This point is √(1.5² + 3.5²) ≈ 3.81 units away, inside the nav arrow's 4-unit reach, so
        // the kid arrow is the reticle shown.
        Vector3 spot = start + new Vector3(-1.5f, 0f, 3.5f);
        Aim(spot);
        // The reticle landing within 5 cm of the aimed point confirms Aim converged before
        // anything depends on it.
        Assert.True(Vector3.Distance(ReticleManager.instance.transform.position, spot) < 0.05f);
        play.Frames(2);
        Assert.Equal(Reticle.ReticleInteractionType.Kid, ReticleManager.instance.GetActiveReticleType());

        Commands.Run("click");
        play.Seconds(0.5f);
        Assert.True(ReticleKidNavArrow.instance.IsMovingKid());
        Assert.Contains("MasterAudio: play 'ui_kidNavigation_start' at Kid", log);
        Assert.True(Speed() > 0.3f);
        play.Seconds(1.5f);
        Vector3 walked = Kid.instance.transform.position;
        // After two seconds of walking, the kid must be at least 1 unit closer than the 3.81 it
        // started at.
        Assert.True(Vector3.Distance(walked, spot) < Vector3.Distance(start, spot) - 1f);
        // The direction is flattened onto the ground plane, so only the kid's heading is compared,
        // within 15°.
        Assert.True(Vector3.Angle(Kid.instance.transform.forward, Vector3.ProjectOnPlane(spot - start, Vector3.up)) < 15f);

        Commands.Run("release");
        play.Seconds(0.5f);
        Assert.False(Kid.instance.Controller.HasDestinationTransform());
        Assert.False(ReticleKidNavArrow.instance.IsMovingKid());
        Assert.Contains("MasterAudio: play 'ui_kidNavigation_end' at Kid", log);
        Vector3 stopped = Kid.instance.transform.position;
        play.Seconds(0.5f);
        // Less than 1 cm of drift over half a second shows the walk really ended rather than
        // slowing.
        Assert.True(Vector3.Distance(stopped, Kid.instance.transform.position) < 0.01f);
    }

    [Fact]
    public void AStoppedKidEndsTheWalkOnceAndTheGuideArrowStepsOncePerTick()
    {
        using Play play = Level();
        List<string> log = Log();
        Aim(Kid.instance.transform.position + new Vector3(-1.5f, 0f, 3.5f));
        play.Seconds(0.3f);
        Commands.Run("click");
        SpriteRenderer arrow = ReticleKidNavArrow.instance.kidArrowContainer.GetComponentInChildren<SpriteRenderer>();
        Sprite last = arrow.sprite;
        int steps = 0;
        // Commands.Seconds turns two seconds into a frame count; each frame compares the sprite
        // with the previous one, so every change counts once.
        for (int i = 0; i < Commands.Seconds(2f); i++)
        {
            play.Frames(1);
            if (arrow.sprite != last) steps++;
            last = arrow.sprite;
        }
        // Eight to ten changes in two seconds means one arrow step every 0.2 to 0.25 s.
        Assert.InRange(steps, 8, 10);

        Kid.instance.Controller.SetCanMove(false);
        play.Seconds(0.5f);
        Assert.False(ReticleKidNavArrow.instance.IsMovingKid());
        // Assert.Single requires the end sound exactly once, so stopping must not raise it again
        // on each later frame.
        Assert.Single(log, "MasterAudio: play 'ui_kidNavigation_end' at Kid");
    }

    [Fact]
    public void TheReticleIsThePointerFarFromTheKidTheKidArrowNearItAndTheHandOverAGrabbable()
    {
        using Play play = Level();
        // Nine units ahead is past the 4-unit reach, so the plain pointer shows; two units ahead
        // is inside it.
        Aim(Kid.instance.transform.position + new Vector3(0f, 0f, 9f));
        play.Frames(2);
        Assert.Equal(Reticle.ReticleInteractionType.Pointer, ReticleManager.instance.GetActiveReticleType());
        Aim(Kid.instance.transform.position + new Vector3(0f, 0f, 2f));
        play.Frames(2);
        Assert.Equal(Reticle.ReticleInteractionType.Kid, ReticleManager.instance.GetActiveReticleType());
        Assert.True(ReticleKidNavArrow.instance.kidArrowContainer.GetComponentInChildren<SpriteRenderer>().color.a > 0f);
        // Over a grabbable out of the kid's range: the hand.
        Kid.instance.transform.position = new Vector3(0f, 0f, 10f);
        Aim(LevelScene.Gate.transform.position);
        play.Frames(2);
        Assert.Equal(Reticle.ReticleInteractionType.Hand, ReticleManager.instance.GetActiveReticleType());
    }

    [Fact]
    public void TheUIReticleKeepsWhatItsRayHovers()
    {
        using Play play = Level();
        UIReticleUpdate ui = new GameObject("UIReticle").AddComponent<UIReticleUpdate>();
        Aim(Kid.instance.transform.position + new Vector3(2f, 0f, 4f));
        // Aim's frames let the new component update, so it already holds the ground it hovers.
        Assert.Equal("Ground", ui.GetHoveredObject().name);
        // Aiming straight up gives the ray nothing to hover, and the earlier ground hit must not
        // be kept.
        Aim(PlayerInput.instance.transform.position + Vector3.up);
        Assert.False(ui.HasHoveredObject());
    }

    [Fact]
    public void TheSessionsKidTypeDecidesWhichModelBecomesTheKid()
    {
        using Play play = new Play();
        // As the menu leaves it: the session on a slot whose kid is the girl.
        GameObject session = new GameObject("SessionManager");
        // The session is built before the load, so the level's core build finds
        // SessionManager.instance set and adds no DirectPlaySession of its own.
        session.AddComponent<SaveManager>();
        session.AddComponent<SessionManager>().InitializeFromSlot(1);
        SessionManager.instance.SetKidType(KidType.Girl);
        play.Load("Forest01");

        // Only the chosen model's mesh is under the kid, and there is one Kid and one
        // KidController, so the unchosen model was never instantiated.
        Assert.NotNull(Kid.instance.transform.Find("GirlMesh"));
        Assert.Null(Kid.instance.transform.Find("BoyMesh"));
        Assert.Single(Object.FindObjectsOfType<Kid>());
        Assert.Same(Kid.instance.Controller, Object.FindObjectOfType<KidController>());
    }

    [Fact]
    public void TheAppButtonPausesAndResumesAndQuitToMapSavesAndLeaves()
    {
        using Play play = Level();
        List<string> log = Log();
        Commands.Run("back");
        // One second covers the pause fade before the state is read.
        play.Seconds(1f);
        Assert.Equal(TBGameState.Paused, TBGameStateManager.GetState());
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("MasterAudio: pause everything", log);
        Assert.True(ReticleManager.instance.reticleUIPointer.gameObject.activeSelf);
        Assert.False(PlayerInput.instance.HasControl());

        Commands.Run("back");
        play.Seconds(1f);
        Assert.Equal(TBGameState.InGame, TBGameStateManager.GetState());
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("MasterAudio: unpause everything", log);
        Assert.False(ReticleManager.instance.reticleUIPointer.gameObject.activeSelf);
        Assert.True(PlayerInput.instance.HasControl());

        Commands.Run("back");
        play.Seconds(1f);
        Commands.Run("select QuitToMapButton");
        play.Seconds(3f);
        Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);
        // Slot 0 is the one a directly played level starts; the play time counted before the quit
        // must have reached the file.
        SaveData saved = JsonUtility.FromJson<SaveData>(File.ReadAllText(play.DataFile("SaveData_Slot0.json")));
        Assert.True(saved.totalPlayTime >= 1f);
    }

    [Fact]
    public void AClickWithoutControlLeavesTheKidAndANoWalkZoneMakesItBackAway()
    {
        using Play play = Level();
        List<string> log = Log();
        Vector3 start = Kid.instance.transform.position;
        PlayerInput.instance.SetHasControl(false);
        Aim(start + new Vector3(0f, 0f, 2.5f));
        Commands.Run("click");
        play.Seconds(1f);
        Commands.Run("release");
        Assert.False(Kid.instance.Controller.HasDestinationTransform());
        // Exact equality holds because nothing may move the kid while the player lacks control.
        Assert.Equal(start, Kid.instance.transform.position);

        // The no-walk zone sits at x -6; the kid is walked toward it.
        PlayerInput.instance.SetHasControl(true);
        GameObject target = new GameObject("Target");
        target.transform.position = new Vector3(-6f, 0f, 6f);
        Kid.instance.transform.position = new Vector3(-3.5f, 0f, 6f);
        Kid.instance.transform.rotation = Quaternion.LookRotation(Vector3.left);
        // The zone's box spans x -7.5 to -4.5, so the kid at x -3.5 facing left is 1 unit from its
        // edge and reaches it within the second that follows.
        Kid.instance.Controller.SetDestinationTransform(target.transform, false, 0.2f);
        play.Seconds(1f);
        Assert.Contains(log, l => l.Contains("'k_startled'"));
        Assert.False(Kid.instance.Controller.CanControl());
        Assert.False(Kid.instance.Controller.HasDestinationTransform());
        play.Seconds(2f);
        Assert.True(Kid.instance.Controller.CanControl());
        // Once control returns, the kid must stand at x > -4, at least half a unit clear of the
        // zone's edge at -4.5.
        Assert.True(Kid.instance.transform.position.x > -4.5f + 0.5f);
    }

    [Fact]
    public void SpeedFollowsTheDistanceLeftAndOnlyAPlainDestinationArrives()
    {
        using Play play = Level();
        KidController c = Kid.instance.Controller;
        // SpeedMultiplier is private, so it is called by reflection.
        MethodInfo multiplier = typeof(KidController).GetMethod("SpeedMultiplier", BindingFlags.NonPublic | BindingFlags.Instance);
        GameObject target = new GameObject("Target");
        Vector3 kid = Kid.instance.transform.position;
        c.SetDestinationTransform(target.transform, false, 0.2f);
        // The expected speed grows linearly, reaching full speed at 1.5 units and staying capped
        // at 1 beyond; for example, 0.75 units gives 0.5.
        foreach ((float dist, float speed) in new[] { (0f, 0f), (0.75f, 0.5f), (1.5f, 1f), (4f, 1f) })
        {
            // The target is raised 5 units, yet a distance of 0 still gives 0, so height is not
            // part of the distance.
            target.transform.position = kid + new Vector3(0f, 5f, dist);
            Assert.Equal(speed, (float)multiplier.Invoke(c, null), 3);
        }

        int reached = 0;
        c.OnReachedDestination += () => reached++;
        target.transform.position = kid + new Vector3(0f, 0f, 2f);
        play.Seconds(4f);
        Assert.Equal(1, reached);
        // Arrival is judged on the ground plane (xz), within the 0.2 stopping distance passed
        // above.
        Assert.True(Vector2.Distance(Kid.instance.transform.position.xz(), target.transform.position.xz()) < 0.2f);
        Assert.False(c.HasDestinationTransform());

        // A continuous destination (the held reticle) halts inside its radius but stays the target.
        target.transform.position = Kid.instance.transform.position + new Vector3(0f, 0f, 2f);
        c.AddContinuousDestination(target.transform);
        c.SetDestinationTransform(target.transform, false, 0.2f);
        play.Seconds(4f);
        // The count staying at 1 shows a continuous destination never raises the arrival event.
        Assert.Equal(1, reached);
        Assert.True(c.HasDestinationTransform());
        Assert.Equal(0f, Speed(), 2);
    }

    [Fact]
    public void AnArrivalListenerThatSetsTheNextWaypointKeepsTheKidWalking()
    {
        using Play play = Level();
        KidController c = Kid.instance.Controller;
        Transform first = new GameObject("First").transform, second = new GameObject("Second").transform;
        first.position = Kid.instance.transform.position + new Vector3(0f, 0f, 1.5f);
        second.position = first.position + new Vector3(0f, 0f, 2f);
        int reached = 0;
        // The next waypoint is set from inside the arrival callback; reaching 2 requires the
        // controller to keep a destination set there instead of clearing it after raising the
        // event.
        c.OnReachedDestination += () => { if (reached++ == 0) c.SetDestinationTransform(second, false, 0.2f); };
        c.SetDestinationTransform(first, false, 0.2f);
        play.Seconds(7f);
        Assert.Equal(2, reached);
        Assert.True(Vector2.Distance(Kid.instance.transform.position.xz(), second.position.xz()) < 0.2f);
    }

    [Fact]
    public void ATreasureOutOfReachIsWalkedToAndPickedUp()
    {
        using Play play = PuzzleTests.Level("Forest02");
        KidTreasure treasure = Object.FindObjectOfType<KidTreasure>();
        Kid.instance.SetTargetTreasure(treasure);
        play.Seconds(12f);
        // Unity's == treats a destroyed object as null, so this passes once the pickup destroys
        // the treasure.
        Assert.True(treasure == null);
    }

    [Fact]
    public void TheReticleKindFollowsItsPriorityOrder()
    {
        using Play play = Level();
        ReticleManager rm = ReticleManager.instance;
        Aim(Kid.instance.transform.position + new Vector3(0f, 0f, 2f));
        play.Frames(2);
        Assert.Equal(Reticle.ReticleInteractionType.Kid, rm.GetActiveReticleType());
        // In range but the kid takes no commands: the pointer.
        Kid.instance.Controller.SetCanControl(false);
        // No explicit update runs here, so changing whether the kid can be controlled must itself
        // make the reticle kind be worked out again.
        Assert.Equal(Reticle.ReticleInteractionType.Pointer, rm.GetActiveReticleType());
        Kid.instance.Controller.SetCanControl(true);
        // In range over an important hand object: the hand, before the kid.
        ReticleHand.instance.SetHoveringOverImportantHandObject(true);
        rm.UpdateReticleType();
        Assert.Equal(Reticle.ReticleInteractionType.Hand, rm.GetActiveReticleType());
        // No control beats everything.
        PlayerInput.instance.SetHasControl(false);
        rm.UpdateReticleType();
        Assert.Equal(Reticle.ReticleInteractionType.Pointer, rm.GetActiveReticleType());
        PlayerInput.instance.SetHasControl(true);
        ReticleHand.instance.SetHoveringOverImportantHandObject(false);
        // Moving the kid keeps the kid arrow even out of range.
        Commands.Run("click");
        Aim(Kid.instance.transform.position + new Vector3(0f, 0f, 9f));
        play.Frames(3);
        // Nine units is out of range, yet the held click keeps the kid arrow.
        Assert.Equal(Reticle.ReticleInteractionType.Kid, rm.GetActiveReticleType());
    }

    [Fact]
    public void PauseKeepsTheControlStateItFoundAndIgnoresTogglesMidFade()
    {
        using Play play = Level();
        PlayerInput.instance.SetHasControl(false);
        PauseMenu.instance.TogglePause();
        play.Frames(2);
        // Mid fade-in: a second toggle is ignored.
        PauseMenu.instance.TogglePause();
        play.Seconds(1f);
        Assert.Equal(TBGameState.Paused, TBGameStateManager.GetState());
        PauseMenu.instance.TogglePause();
        play.Seconds(1f);
        Assert.Equal(TBGameState.InGame, TBGameStateManager.GetState());
        // Resuming restores the control the pause found (none) rather than granting it.
        Assert.False(PlayerInput.instance.HasControl());
        // Without pausing allowed the app button does nothing.
        PlayerInput.instance.SetCanPause(false);
        Commands.Run("back");
        play.Seconds(1f);
        Assert.Equal(TBGameState.InGame, TBGameStateManager.GetState());
    }

    [Fact]
    public void TheReticleKindIsWorkedOutAgainWhenTheHoverOrTheClosestHandleChanges()
    {
        using Play play = Level();
        ReticleManager rm = ReticleManager.instance;
        // Out of the kid's range: the hand over the barrel, the pointer again over far ground.
        Aim(LevelScene.Barrel.transform.position);
        play.Frames(2);
        Assert.Equal(Reticle.ReticleInteractionType.Hand, rm.GetActiveReticleType());
        // Far ground behind the start, outside the kid's reach, gives the plain pointer.
        Aim(new Vector3(-2f, 0f, -8f));
        play.Frames(2);
        Assert.Equal(Reticle.ReticleInteractionType.Pointer, rm.GetActiveReticleType());
        // In range: from the ground onto the slab's handle, the hand replaces the kid arrow.
        Kid.instance.transform.position = new Vector3(-1f, 0f, 0f);
        // The kid at x -1 and the aim point about 1.12 units away are within the 4-unit reach.
        Aim(new Vector3(-2f, 0f, 0.5f));
        play.Frames(2);
        Assert.Equal(Reticle.ReticleInteractionType.Kid, rm.GetActiveReticleType());
        Aim(LevelScene.Slab.GetComponentInChildren<Handle>().transform.position);
        play.Frames(2);
        Assert.Equal(Reticle.ReticleInteractionType.Hand, rm.GetActiveReticleType());
    }
    [Fact]
    public void ReleasingTheClickEndsTheWalkAfterABackAwayAndWhilePaused()
    {
        using Play play = Level();
        // Walked into the no-walk zone (x -6) by the held click: the kid backs away, then the release.
        Kid.instance.transform.position = new Vector3(-3.5f, 0f, 6f);
        Kid.instance.transform.rotation = Quaternion.LookRotation(Vector3.left);
        Aim(new Vector3(-6f, 0f, 6f));
        Commands.Run("click");
        play.Seconds(1f);
        Assert.False(Kid.instance.Controller.CanControl());
        Commands.Run("release");
        play.Frames(2);
        // The release must end the walk within two frames, even while the kid is backing away.
        Assert.False(ReticleKidNavArrow.instance.IsMovingKid());
        Aim(Kid.instance.transform.position + new Vector3(0f, 0f, 9f));
        play.Frames(2);
        // The pointer out of range shows the nav arrow is no longer held by the ended walk.
        Assert.Equal(Reticle.ReticleInteractionType.Pointer, ReticleManager.instance.GetActiveReticleType());

        // Released while paused: after the resume the kid stays.
        play.Seconds(2f);
        Aim(Kid.instance.transform.position + new Vector3(0f, 0f, 2f));
        Commands.Run("click");
        play.Seconds(0.5f);
        Commands.Run("back");
        play.Seconds(1.5f);
        // Released between the pause and the resume; after the resume the kid must have no
        // destination left from the held click.
        Commands.Run("release");
        Commands.Run("back");
        play.Seconds(1.5f);
        Assert.False(Kid.instance.Controller.HasDestinationTransform());
        Assert.False(ReticleKidNavArrow.instance.IsMovingKid());
    }
}
