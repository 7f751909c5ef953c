/*
 * Drives the Junkyard01 level through simulated aiming, clicks and timed frames, then asserts on
 * scene objects, positions, junction states and the logged sound plays. Each test opens its own
 * Play in a using block, so the level is disposed when the test ends. PullCart grabs the cart's
 * handle and keeps re-aiming at a point that a direction function picks from the cart's current
 * position. Until steps single frames until a condition holds or a time budget runs out. Several
 * tests also check the order of the sounds, not only that they played.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Junkyard machines and mine-cart tracks.</summary>
public class JunkyardTests
{
    /// <summary>
    /// Each call returns a fresh Play for Junkyard01. The caller owns it and must dispose it.
    /// </summary>
    static Play Junkyard() => PuzzleTests.Level("Junkyard01");

    /// <summary>The player grabs the cart's handle and pulls it along, aiming at ahead(the cart's position).</summary>
    static void PullCart(Play play, PlayerSplineMover cart, System.Func<Vector3, Vector3> ahead, float seconds)
    {
        // The aim goes to the handle before the click, so the click lands on the handle. The later
        // aims then only lead the grabbed cart.
        KidCoreTests.Aim(cart.GetComponentInChildren<Handle>().transform.position);
        Commands.Run("click");
        // t grows by 0.25 each pass while only 0.2 s is played. With seconds = 1.25 that makes 5
        // passes (t = 0, 0.25, 0.5, 0.75, 1.0) and 1.0 s of play.
        for (float t = 0f; t < seconds; t += 0.25f)
        {
            // The target is recomputed from where the cart is now on each pass, so the lead
            // follows the cart as it moves. The aim point is lifted 0.55 above that position.
            KidCoreTests.Aim(ahead(cart.transform.position) + Vector3.up * 0.55f);
            play.Seconds(0.2f);
        }
    }

    /// <summary>
    /// Leads 5 units along +x while the cart is left of x = 9.3, and 5 units along -z from there
    /// on. For example, a cart at x 8 is led toward x 13, and one at x 9.5 is led toward lower z.
    /// </summary>
    static Vector3 AlongTrack0ThenTrack2(Vector3 at) => at.x < 9.3f ? at + Vector3.right * 5f : at + Vector3.back * 5f;

    static void Until(Play play, System.Func<bool> done, float seconds)
    {
        // The budget counts in Program.FrameTime steps, so 10 seconds allows at most 10 /
        // FrameTime frames. The loop stops early once done() is true.
        for (float t = 0f; t < seconds && !done(); t += Program.FrameTime) play.Frames(1);
        // The assert runs after the loop, so running out of time fails the test instead of
        // returning quietly.
        Assert.True(done());
    }

    [Fact]
    public void TheCraneLowersOntoTheCarCarriesItOverTheCrusherAndDropsItThereItsButtonComingBack()
    {
        using Play play = Junkyard();
        List<string> log = KidCoreTests.Log();
        Transform car = LevelScene.Car.transform;
        PuzzleTests.Use(play, LevelScene.CraneButton, 0f);
        // The car being reparented under the crane is what marks the grab.
        Until(play, () => car.parent == LevelScene.Crane.transform, 10f);
        Assert.Equal(0.8f, LevelScene.Crane.transform.position.y, 2);
        Assert.True(LevelScene.Crane.magnetParticles.gameObject.activeSelf);
        Assert.Contains("MasterAudio: play 'car_grabbed' at MagnetCrane", log);
        // The button stays unselectable while the crane is busy and is selectable again after a
        // further 4 seconds.
        Assert.False(LevelScene.CraneButton.CanBeSelected());
        play.Seconds(4f);
        Assert.True(LevelScene.CraneButton.CanBeSelected());
        // After the carry the car hangs at height 3.2 above x 9.2, z -3.5. The drop below lands it
        // at the same x and z, at height 0.
        Assert.True(Vector3.Distance(new Vector3(9.2f, 3.2f, -3.5f), car.position) < 0.01f);

        PuzzleTests.Use(play, LevelScene.CraneButton, 4f);
        Assert.Contains("MasterAudio: play 'car_released' at MagnetCrane", log);
        Assert.Contains("MasterAudio: play 'car_land' at JunkCar", log);
        Assert.True(Vector3.Distance(new Vector3(9.2f, 0f, -3.5f), car.position) < 0.01f);
        Assert.False(LevelScene.Crane.magnetParticles.gameObject.activeSelf);
        play.Seconds(1f);
        Assert.True(LevelScene.CraneButton.CanBeSelected());
    }

    [Fact]
    public void ACarDroppedIntoTheCrusherIsCrushedWithItsSoundsDoorsAndJunkCube()
    {
        using Play play = Junkyard();
        List<string> log = KidCoreTests.Log();
        JunkyardCarCrusher crusher = LevelScene.Crusher;
        // The first door's starting rotation is saved so later asserts can measure the 90-degree
        // opening and the return to 0 against it.
        Quaternion door = crusher.doors[0].transform.rotation;
        // Puts the car straight onto the crusher's effect trigger instead of carrying it there
        // with the crane.
        LevelScene.Car.transform.position = crusher.vfxTrigger.transform.position;
        play.Seconds(2.5f);
        Assert.False(crusher.vfxTrigger.gameObject.activeSelf);
        Assert.True(GameObject.Find("Car-Grind-VFX-Loop").activeSelf);
        Assert.Equal(90f, Quaternion.Angle(door, crusher.doors[0].transform.rotation), 1);
        Assert.False(LevelScene.Car.gameObject.activeSelf);
        play.Seconds(4f);
        // Keeps the log lines that mention CarCrusher and takes the text between the first pair of
        // single quotes, the sound name, so the expected order is checked too.
        Assert.Equal(new[] { "junkyard_car_crusher_start", "car_grind", "junkyard_car_crusher_enter", "junkyard_car_crusher_dispense", "junkyard_car_crusher_stop" },
            log.FindAll(l => l.Contains("CarCrusher")).ConvertAll(l => l.Split('\'')[1]).ToArray());
        GameObject cube = GameObject.Find("JunkCube");
        Assert.Equal(crusher.GetComponent<PoolBossHelper>().spawnPoint.position, cube.transform.position);
        // By the end the loop effect is gone, the trigger is active again and the door is back at
        // its starting angle.
        Assert.Null(GameObject.Find("Car-Grind-VFX-Loop"));
        Assert.True(crusher.vfxTrigger.gameObject.activeSelf);
        Assert.Equal(0f, Quaternion.Angle(door, crusher.doors[0].transform.rotation), 1);
    }

    [Fact]
    public void ThePowerLeverPowersTheRelayWhichChargesItsCounterAndShowsIt()
    {
        using Play play = Junkyard();
        List<string> log = KidCoreTests.Log();
        JunkyardPowerRelay relay = LevelScene.Relay;
        PuzzleTests.Use(play, LevelScene.PowerLever, 6f);
        // The lever alone gives one charge.
        Assert.Equal(1, relay.GetComponent<MultiInputTrigger>().GetCurrentCharge());
        Assert.True(relay.sparkVFX[0].gameObject.activeSelf);
        Assert.Contains("MasterAudio: play 'junkyard_powerRelay_powered_connection_connect' at PowerRelay", log);
        Assert.Contains("MasterAudio: play 'junkyard_powerRelay_powered_loop_noMotor' at PowerRelay", log);
        Assert.Equal(Color.green, GameObject.Find("RelayLamp").GetComponent<Light>().color);
        relay.gameObject.SetActive(false);                                  // streamed out and back in: one charge still
        relay.gameObject.SetActive(true);
        Assert.Equal(1, relay.GetComponent<MultiInputTrigger>().GetCurrentCharge());

        // The motor connects (as the cart arriving would): full, the pistons pump and the hum changes.
        Vector3 piston = relay.pistons[0].position;
        relay.SetConnected(true);
        play.Seconds(0.05f);
        // 0.05 s is enough for the first piston to move away from where it was.
        Assert.NotEqual(piston, relay.pistons[0].position);
        Assert.Contains("MasterAudio: play 'junkyard_powerRelay_powered_loop_withMotor' at PowerRelay", log);
    }

    [Fact]
    public void ThePulledCartFollowsTheTrackPassesTheJunctionThatIsOffAndSwitchesAtTheOneThatIsOn()
    {
        using Play play = Junkyard();
        PlayerSplineMover cart = LevelScene.JunkCart;
        // A 1.25 pull (1.0 s of play) leaves the cart between 0.55 and 0.95 along track 0. The 2.5
        // pull then carries it past junction 0, which starts off, and onto track 2 at junction 1,
        // which starts on.
        PullCart(play, cart, AlongTrack0ThenTrack2, 1.25f);
        Assert.Equal(0, cart.GetCurrentTrack().index);
        Assert.InRange(cart.GetSplineProgress(), 0.55f, 0.95f);
        PullCart(play, cart, AlongTrack0ThenTrack2, 2.5f);
        Assert.Equal(2, cart.GetCurrentTrack().index);
        Commands.Run("release");
        play.Seconds(2f);
        // After release the cart rolls to rest within 0.05 of (9.5, 0, 0.7).
        Assert.True(Vector3.Distance(new Vector3(9.5f, 0f, 0.7f), cart.transform.position) < 0.05f);
        // With the cart there the relay holds one charge, even though the lever was never used.
        Assert.Equal(1, LevelScene.Relay.GetComponent<MultiInputTrigger>().GetCurrentCharge());
    }

    [Fact]
    public void ACatchTurnsThePowerLeverOffWithTheRelaysChargeAndPutsTheCartBackOnItsStartingTrack()
    {
        using Play play = Junkyard();
        PlayerSplineMover cart = LevelScene.JunkCart;
        MultiInputTrigger charges = LevelScene.Relay.GetComponent<MultiInputTrigger>();
        // The start position is saved so the catch can be checked to put the cart back exactly
        // there.
        Vector3 start = cart.transform.position;
        PuzzleTests.Use(play, LevelScene.PowerLever, 6f);
        PullCart(play, cart, AlongTrack0ThenTrack2, 2.5f);
        Commands.Run("release");
        Assert.Equal(2, cart.GetCurrentTrack().index);
        // Three seconds after Fail the lever's charge is 0, the sparks are off, and the cart is
        // back on track 0 at its start.
        Kid.instance.Fail();
        play.Seconds(3f);
        Assert.Equal(0, charges.GetCurrentCharge());
        Assert.False(LevelScene.Relay.sparkVFX[0].gameObject.activeSelf);
        Assert.Equal(0, cart.GetCurrentTrack().index);
        Assert.Equal(start, cart.transform.position);

        // A short pull afterwards shows the cart runs again from its start on track 0.
        PullCart(play, cart, AlongTrack0ThenTrack2, 0.5f);
        Assert.Equal(0, cart.GetCurrentTrack().index);
        Assert.InRange(cart.GetSplineProgress(), 0.15f, 0.5f);
    }

    [Fact]
    public void TheCraneStaysDownWhileANearbyRiderCannotRide()
    {
        using Play play = Junkyard();
        // The car's Rider refuses to ride, so the crane has nothing it may lift.
        LevelScene.Car.GetComponent<Rider>().SetCanRide(false);
        PuzzleTests.Use(play, LevelScene.CraneButton, 10f);
        // Even after 10 seconds the crane is still at its grab height, has not taken the car, and
        // the button stays unselectable.
        Assert.Equal(0.8f, LevelScene.Crane.transform.position.y, 2);
        Assert.NotSame(LevelScene.Crane.transform, LevelScene.Car.transform.parent);
        Assert.False(LevelScene.CraneButton.CanBeSelected());
    }

    [Fact]
    public void JunctionsKeepTheirSceneStateAndTrackAndJunctionSwitchesTurnThemOnAndOff()
    {
        using Play play = Junkyard();
        MineCartTrack track = LevelScene.JunkTrack;
        // Starting scene state: junction 0 is off and junction 1 is on.
        Assert.False(track.junctions[0].connectionActive);
        Assert.True(track.junctions[1].connectionActive);
        // Switching track piece 2 off also switches junction 1 off.
        // EnableAllJunctionsWithTrackIndex(2) does not switch it back on while the piece cannot
        // connect. Restoring the piece does, and junction 0 is left alone throughout.
        track.trackPieces[2].SetCanConnect(false);
        Assert.False(track.junctions[1].connectionActive);
        track.EnableAllJunctionsWithTrackIndex(2);
        Assert.False(track.junctions[1].connectionActive);
        track.trackPieces[2].SetCanConnect(true);
        Assert.True(track.junctions[1].connectionActive);
        Assert.False(track.junctions[0].connectionActive);

        // Junction 0 on: the pulled cart now leaves track 0 at its middle for track 1.
        track.ToggleJunction(0);
        // The lead goes straight along +x, so the turn onto track 1 can only come from the
        // junction.
        PullCart(play, LevelScene.JunkCart, at => at + Vector3.right * 5f, 1.5f);
        Assert.Equal(1, LevelScene.JunkCart.GetCurrentTrack().index);
    }
}
