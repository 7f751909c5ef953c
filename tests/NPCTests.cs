/*
 * Checks the level's NPCs by loading Forest01 through Level, running frames and asserting on
 * positions, active AI objects, animator states and log lines. Until polls a condition in
 * 0.1-second steps up to a time limit. Flat measures distance on the ground plane so height
 * differences do not count. Aim turns a world point into the console's aim angles. Many tests move
 * the kid or an NPC by hand, or enable an AI as a level's events would, and then watch what
 * follows. _log collects every message from the moment Level runs, for the sound and error checks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using PrineVia;
using UnityEngine;
using Xunit;

/// <summary>
/// The level's NPCs (tests/Level/LevelNPCs.cs): the dog, the patrolling spider, the crow, the track's danger zone.
/// </summary>
public class NPCTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this list only ever holds the current test's
    /// messages.
    /// </summary>
    readonly List<string> _log = new List<string>();

    Play Level()
    {
        Play play = new Play();
        // The handler is attached before the load, so messages logged while the scene loads are
        // captured too.
        Application.logMessageReceived += (m, s, t) => _log.Add(m);
        play.Load("Forest01");
        return play;
    }

    static Transform Find(string name) { return GameObject.Find(name).transform; }
    /// <summary>
    /// Vector3 is a struct, so zeroing y changes only the local copies. For example, (0,5,0) and
    /// (3,0,4) are 5 apart.
    /// </summary>
    static float Flat(Vector3 a, Vector3 b) { a.y = b.y = 0f; return Vector3.Distance(a, b); }
    /// <summary>
    /// The kid's Scared emotion is used as the sign that the spider is chasing it.
    /// </summary>
    static bool Scared() { return KidEmotionController.GetCurrentEmotion() == KidEmotionController.Emotions.Scared; }

    /// <summary>Runs frames until the condition holds or the time is up; returns the condition.</summary>
    static bool Until(Play play, Func<bool> condition, float seconds)
    {
        // The condition is checked before each 0.1-second step, so a 2-second limit allows at most
        // 20 steps. It is checked once more after the loop, so a condition that becomes true on
        // the last step still counts.
        for (float t = 0f; t < seconds && !condition(); t += 0.1f) play.Seconds(0.1f);
        return condition();
    }

    /// <summary>Points the controller at a world point; the arm model moves the ray's origin with the aim, so twice.</summary>
    static void Aim(Vector3 target)
    {
        for (int i = 0; i < 2; i++)
        {
            // The offset is turned into the rig's own frame. Yaw is atan2(x, z) and pitch is
            // atan2(y, horizontal length): d = (1,0,1) gives yaw 45 and pitch 0. The invariant
            // culture keeps a decimal point in the command.
            Vector3 d = Quaternion.Inverse(TBCameraRig.instance.transform.rotation) * (target - PlayerInput.instance.transform.position);
            Commands.Run(string.Format(CultureInfo.InvariantCulture, "aim {0} {1}", Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, Mathf.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg));
        }
    }

    [Fact]
    public void DogFollowsTheKid()
    {
        using Play play = Level();
        Transform dog = Find("Dog");
        Assert.True(Until(play, () => Flat(dog.position, Kid.instance.transform.position) < 1f, 2f));
        // Aims 12 degrees below straight ahead, and the click sends the kid forward.
        Commands.Run("aim 0 -12");
        Commands.Run("click");
        play.Seconds(3f);
        Assert.True(Kid.instance.transform.position.z > 1f);
        Assert.True(Flat(dog.position, Kid.instance.transform.position) < 1f);
        // Led straight back past the dog close behind it, a little off its line, the kid slides round the dog's body.
        dog.position = Kid.instance.transform.position + new Vector3(0.15f, 0f, -0.45f);
        // The aim point keeps the kid's x and lies at z -1, behind both the kid and the dog.
        Aim(new Vector3(Kid.instance.transform.position.x, 0f, -1f));
        play.Seconds(3f);
        Assert.True(Kid.instance.transform.position.z < dog.position.z);
    }

    [Fact]
    public void ProximityTriggersSwitchTheDogsAIsOnAndOff()
    {
        using Play play = Level();
        NPCController dog = Dog.instance.dogController;
        BaseNPCAI follow = dog.GetComponentInChildren<NPCFollowAI>(true), sit = dog.GetComponentInChildren<NPCWaitAI>(true);
        // Both triggers watch the kid at 1.2 m: the first turns the follow AI off and the second
        // turns the wait AI on.
        follow.disableTrigger = new[] { new BaseNPCAI.ProxTriggerClass { transform = Kid.instance.transform, distance = 1.2f } };
        sit.activateTrigger = new[] { new BaseNPCAI.ProxTriggerClass { transform = Kid.instance.transform, distance = 1.2f } };
        Assert.True(Until(play, () => sit.gameObject.activeSelf, 3f));      // the dog following the kid comes near it
        Assert.False(follow.gameObject.activeSelf);
        Vector3 stop = dog.transform.position;
        play.Seconds(1f);
        // Over a full second the sitting dog moves less than 0.05.
        Assert.True(Flat(stop, dog.transform.position) < 0.05f);
    }

    [Fact]
    public void SpiderSeesChasesAndCatchesTheKidWhoRespawns()
    {
        using Play play = Level();
        Enemy spider = UnityEngine.Object.FindObjectOfType<Enemy>();
        Vector3 start = spider.transform.position;
        play.Seconds(1f);
        Assert.True(spider.transform.position.z > start.z + 0.2f);          // patrolling toward waypoint 1
        Transform spot = new GameObject("Spot").transform;                  // the kid is walked up to its path
        spot.position = new Vector3(7f, 0f, 14.5f);
        // The kid is walked to (7, 0, 14.5), which lies on the spider's path.
        Kid.instance.Controller.SetDestinationTransform(spot, false, 0.2f);
        Assert.True(Until(play, Scared, 20f));
        Animator animator = spider.GetComponentInChildren<Animator>();
        Assert.True(Until(play, () => animator.GetBool(EnemyAnimHashIDs.attackingBool), 5f));
        // The kid counts as respawned only when its position is exactly the origin.
        Assert.True(Until(play, () => Kid.instance.transform.position == Vector3.zero, 4f));
        Assert.True(Flat(start, spider.transform.position) < 0.3f);
        Assert.False(animator.GetBool(EnemyAnimHashIDs.attackingBool));
        play.Seconds(2f);
        Assert.False(Scared());
        Assert.True(spider.transform.position.z > start.z + 0.2f);          // patrolling again
    }

    [Fact]
    public void SpiderTurnsBackAtItsFarWaypointAfterOnePause()
    {
        using Play play = Level();
        Enemy spider = UnityEngine.Object.FindObjectOfType<Enemy>();
        // Fixing both pause limits at 2 makes the pause length known. Three seconds after
        // arriving, the spider must have left and be at least 0.3 back toward its start.
        spider.minPauseTime = spider.maxPauseTime = 2f;
        Vector3 far = spider.patrolPath.waypoints[1].position;
        Assert.True(Until(play, () => Flat(far, spider.transform.position) < 0.1f, 20f));
        play.Seconds(3f);
        Assert.True(spider.transform.position.z < far.z - 0.3f);
    }

    [Fact]
    public void DetectionConeLineOfSightAndHearing()
    {
        // Each case: where the kid stands relative to the spider (x right, z ahead along its path), whether a wall stands between, chased?
        var cases = new (Vector3 offset, bool wall, bool chased)[]
        {
            (new Vector3(1f, 0f, 3f), false, true),      // in the cone, in sight
            (new Vector3(1f, 0f, 3f), true, false),      // in the cone, behind a wall
            (new Vector3(4f, 0f, 0f), false, false),     // beside: outside the cone, out of hearing
            (new Vector3(0f, 0f, -1.5f), false, true),   // behind, within hearing
            (new Vector3(0f, 0f, -3f), false, false),    // behind, beyond hearing
        };
        foreach (var c in cases)
        {
            using Play play = Level();
            Transform spider = UnityEngine.Object.FindObjectOfType<Enemy>().transform;
            // One frame passes so the spider's placement is settled before the offset is taken
            // from it.
            play.Frames(1);
            // The offset is given in the spider's frame: (1,0,3) means 1 to its right and 3 ahead.
            Vector3 offset = spider.rotation * c.offset;
            Kid.instance.transform.position = spider.position + offset;
            if (c.wall)
            {
                GameObject wall = new GameObject("Wall");
                // The wall stands halfway along the offset, raised one unit, facing the way the
                // spider faces. It is 3 wide and 2 high.
                wall.transform.SetPositionAndRotation(spider.position + offset * 0.5f + Vector3.up, spider.rotation);
                wall.AddComponent<BoxCollider>().size = new Vector3(3f, 2f, 0.2f);
            }
            play.Seconds(0.6f);
            // The failure message names the case's offset and whether it had a wall.
            Assert.True(c.chased == Scared(), c.offset + (c.wall ? " wall" : ""));
        }
    }

    [Fact]
    public void SpiderWhoseStartIndexIsPastThePathStartsOnTheLastWaypoint()
    {
        using Play play = Level();
        Enemy spider = UnityEngine.Object.FindObjectOfType<Enemy>();
        // The path has waypoints 0 and 1, so an index of 5 is past its end and the spider should
        // be placed on waypoint 1.
        spider.startingWaypointIndex = 5;
        play.Frames(1);
        Assert.True(Flat(spider.patrolPath.waypoints[1].position, spider.transform.position) < 0.05f);
    }

    [Fact]
    public void DogPatrolLoopsOrStopsAtThePathEnd()
    {
        using Play play = Level();
        NPCController dog = Dog.instance.dogController;
        NPCPatrolAI patrol = dog.GetComponentInChildren<NPCPatrolAI>(true);
        play.Seconds(0.5f);                                                 // the start sequence has set the dog following
        // Enables the AI by index, where the other tests pass the AI itself.
        dog.EnableAI(1);                                                    // as the level's UnityEvent would
        bool disabled = false;
        patrol.AIDisabled += () => disabled = true;
        foreach (int i in new[] { 0, 1, 0 })                                // loop: back to the first checkpoint
            Assert.True(Until(play, () => Flat(dog.transform.position, patrol.checkpoint[i].position) < 0.3f, 6f), "checkpoint " + i);
        // Switched while the dog is looping, so the next path end should disable the patrol
        // instead of looping it.
        patrol.pathEndReaction = NPCPatrolAI.reactionEnum.disable;
        Assert.True(Until(play, () => disabled, 6f));
        Assert.False(patrol.gameObject.activeSelf);
        Vector3 stop = dog.transform.position;
        play.Seconds(1f);
        Assert.True(Flat(stop, dog.transform.position) < 0.05f);
    }

    [Fact]
    public void DogPlaysKidInteractionsAndBarksFromItsClipEvents()
    {
        using Play play = Level();
        play.Seconds(1f);
        Kid.instance.GetComponent<KidAnim>().PlayDogInteraction(2);
        Animator dogAnimator = Dog.instance.dogController.animator;
        // Checked with no frame passing, so the state must change within the call to
        // PlayDogInteraction.
        Assert.Equal(Animator.StringToHash("KidInteraction 2"), dogAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash);
        dogAnimator.SendMessage("PlayKidInteractionSound", 2);             // the clip's events
        dogAnimator.SendMessage("MedAngryBark");
        // The sounds are checked through their log lines.
        Assert.Contains(_log, l => l.StartsWith("MasterAudio: play 'dog_kidInteraction_2'"));
        Assert.Contains(_log, l => l.StartsWith("MasterAudio: play 'dog_bark_med'"));
    }

    [Fact]
    public void CrowFliesAwayWhenItsPerchIsGrabbed()
    {
        using Play play = Level();
        play.Seconds(2.5f);
        Animation crow = Find("CrowModel").GetComponent<Animation>();
        Assert.True(crow.IsPlaying("perch_idle"));
        // Aims at the slab's handle, which is the crow's perch, and waits two frames before
        // clicking.
        Aim(LevelScene.Slab.GetComponentInChildren<Handle>().transform.position);
        play.Frames(2);
        Commands.Run("click");
        play.Frames(2);
        Assert.True(crow.IsPlaying("takeoff"));
        // About 1.6 seconds after the takeoff starts, the crow should be playing fly_off.
        play.Seconds(1.6f);
        Assert.True(crow.IsPlaying("fly_off"));
    }

    [Fact]
    public void SpiderEndsTheChaseAfterTwoSecondsOutOfSight()
    {
        using Play play = Level();
        Transform spider = UnityEngine.Object.FindObjectOfType<Enemy>().transform;
        play.Frames(1);
        // The same in-cone, in-sight spot as the first detection case.
        Kid.instance.transform.position = spider.position + spider.rotation * new Vector3(1f, 0f, 3f);
        Assert.True(Until(play, Scared, 0.6f));
        Kid.instance.transform.position = new Vector3(0f, 0f, 2f);          // gone behind a wall
        GameObject wall = new GameObject("Wall");
        // A wall 10 wide and 3 high, halfway between the spider and the kid and facing the spider,
        // blocks the view.
        wall.transform.SetPositionAndRotation((spider.position + Kid.instance.transform.position) / 2f + Vector3.up, Quaternion.LookRotation(spider.position - Kid.instance.transform.position));
        wall.AddComponent<BoxCollider>().size = new Vector3(10f, 3f, 0.2f);
        play.Seconds(1.5f);
        Assert.True(Scared());
        // Still scared at 1.5 seconds and calm within the next 1.5, so the chase has to end
        // between 1.5 and 3 seconds after sight is lost.
        Assert.True(Until(play, () => !Scared(), 1.5f));
    }

    [Fact]
    public void DogWaitsWandersAndIsHandedBackToFollowing()
    {
        using Play play = Level();
        NPCController dog = Dog.instance.dogController;
        play.Seconds(0.5f);
        NPCWaitAI sit = dog.GetComponentInChildren<NPCWaitAI>(true);
        dog.EnableAI(sit);
        play.Seconds(1.5f);
        Assert.True(sit.gameObject.activeSelf);
        play.Seconds(0.7f);
        // Active at 1.5 seconds and off by 2.2, so the wait ends between the two.
        Assert.False(sit.gameObject.activeSelf);
        NPCWanderAI sniff = dog.GetComponentInChildren<NPCWanderAI>(true);
        // The centre is read before wandering starts, because the target moves once it does.
        Vector3 centre = sniff.target.position;
        dog.EnableAI(sniff);
        var targets = new HashSet<Vector3>();
        // 100 steps of 0.1 seconds is 10 seconds. A target is recorded only while the dog stands
        // within 0.3 of it, and the HashSet keeps each exact position once.
        for (int i = 0; i < 100; i++, play.Seconds(0.1f))
            if (Flat(dog.transform.position, sniff.target.position) < 0.3f) targets.Add(sniff.target.position);
        Assert.True(targets.Count >= 2);                                    // reached one random spot, then another
        Assert.All(targets, t => Assert.True(Flat(t, centre) <= 1.5f));
        // Moves the kid away from the dog, so following it means a visible walk.
        Kid.instance.transform.position = new Vector3(-3f, 0f, 6.5f);
        dog.EnableAI(dog.GetComponentInChildren<NPCEnableAIAI>(true));     // hands the dog back to following the kid
        Assert.True(Until(play, () => Flat(dog.transform.position, Kid.instance.transform.position) < 1f, 6f));
        Assert.True(dog.GetComponentInChildren<NPCFollowAI>().gameObject.activeSelf);
    }

    [Fact]
    public void DogGoesToTheSpotsNearestItselfOrNearestTheKid()
    {
        using Play play = Level();
        NPCController dog = Dog.instance.dogController;
        play.Seconds(0.5f);
        NPCNearestNodeAI roam = dog.GetComponentInChildren<NPCNearestNodeAI>(true);
        dog.EnableAI(roam);
        foreach (int i in new[] { 0, 1, 2, 0 })                             // nearest first, never back to one of the last two
            Assert.True(Until(play, () => Flat(dog.transform.position, roam.checkpoint[i].position) < 0.3f, 8f), "spot " + i);
        dog.EnableAI(dog.GetComponentInChildren<NPCNearestNodeToTargetAI>(true));
        foreach (int i in new[] { 2, 1 })
        {
            // The kid stands 0.5 off the spot on x and z, so that spot is the one nearest to it.
            Kid.instance.transform.position = roam.checkpoint[i].position + new Vector3(0.5f, 0f, -0.5f);
            Assert.True(Until(play, () => Flat(dog.transform.position, roam.checkpoint[i].position) < 0.3f, 6f), "kid at " + i);
        }
        // The kid stands on the spot the dog heads for: the dog stops there.
        Kid.instance.transform.position = roam.checkpoint[0].position + new Vector3(0.5f, 0f, -0.5f);
        play.Seconds(0.5f);
        Kid.instance.transform.position = roam.checkpoint[0].position;
        play.Seconds(0.5f);
        // Only the absence of a NullReferenceException in the log is checked.
        Assert.DoesNotContain(_log, l => l.Contains("NullReferenceException"));
    }

    [Fact]
    public void TwoNPCsScaredTogetherBothBlendFully()
    {
        using Play play = Level();
        NPCController dog = Dog.instance.dogController;
        GameObject go = new GameObject("SecondNPC");
        // The object stays inactive while its components are set up, so the NPCController's Awake
        // and OnEnable run only after the AI array and animator are in place.
        go.SetActive(false);
        go.AddComponent<CharacterController>();
        NPCController other = go.AddComponent<NPCController>();
        other.AI = new BaseNPCAI[0];
        other.animator = go.AddComponent<Animator>();
        go.SetActive(true);
        dog.SetScared(true);
        other.SetScared(true);
        play.Seconds(0.6f);
        // After 0.6 seconds both animators must reach a full 1, not a shared or split amount.
        Assert.Equal(1f, dog.animator.GetFloat("scaredAmountFloat"));
        Assert.Equal(1f, other.animator.GetFloat("scaredAmountFloat"));
    }

    [Fact]
    public void DogToldToFlipALeverFlipsIt()
    {
        using Play play = Level();
        NPCController dog = Dog.instance.dogController;
        NPCPlayAnimationAI pull = dog.GetComponentInChildren<NPCPlayAnimationAI>(true);
        play.Seconds(0.5f);
        Dog.instance.SetTargetLever(LevelScene.DoorLever);                  // as the level's UnityEvents would
        dog.EnableAI(pull);
        play.Seconds(0.2f);                                                 // the 0.1 cross-fade
        Assert.Equal(Animator.StringToHash("PullLever"), dog.animator.GetCurrentAnimatorStateInfo(0).shortNameHash);
        float doorY = LevelScene.Door.transform.position.y;
        dog.animator.SendMessage("FlipLever");                              // the clip's event
        play.Seconds(2.3f);
        // The lever raises the door more than 0.5 within 2.3 seconds, and the lever AI turns
        // itself off.
        Assert.True(LevelScene.Door.transform.position.y > doorY + 0.5f);
        Assert.False(pull.gameObject.activeSelf);
    }

    [Fact]
    public void HoldingTheCartSendsTheKidOffTheTrackAndTheCartWaitsForIt()
    {
        using Play play = Level();
        play.Seconds(2.5f);
        DangerZone zone = Find("TrackDangerZone").GetComponent<DangerZone>();
        Kid.instance.transform.position = new Vector3(-1f, 0f, -4.3f);
        // Three frames let the trigger register the kid inside the zone.
        play.Frames(3);
        Assert.True(zone.kidInside);
        PlayerSplineMover cart = LevelScene.Cart;
        float start = cart.GetSplineProgress();
        Aim(cart.GetComponentInChildren<Handle>().transform.position);
        play.Frames(5);
        Commands.Run("click");
        play.Frames(2);
        // Drags toward a point beyond the cart while the kid is still in the zone.
        Aim(new Vector3(4f, 0.55f, -4.5f));
        play.Seconds(0.2f);
        Assert.Equal(start, cart.GetSplineProgress());                      // blocked while the kid is inside
        // The kid is sent to SafeSpot_North and must reach it within 4 seconds.
        Assert.True(Until(play, () => Flat(Kid.instance.transform.position, Find("SafeSpot_North").position) < 0.3f, 4f));
        Assert.False(zone.kidInside);
        play.Seconds(0.3f);
        // Once the kid is out of the zone, the held cart moves along its spline.
        Assert.True(cart.GetSplineProgress() > start);
    }
}
