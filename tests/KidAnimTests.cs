/*
 * Tests the kid's animation, emotions, attention, footsteps and state behaviours in the Forest01
 * level. The constructor loads the level into a fresh Play and hooks
 * Application.logMessageReceived so that every log message lands in _log. Dispose unhooks that
 * handler and disposes the Play. Sound checks match log lines of the form "MasterAudio: play
 * 'name' at Kid". Lead and Aim steer the kid by setting DeviceInput.Orientation relative to the
 * camera rig and running click. Animate and Behaviour let tests call state-machine behaviours
 * directly on the kid's Animator, as Unity's animator would.
 */
using System;
using System.Collections.Generic;
using PrineVia;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The kid's animation, emotions, look-at and pointing, footsteps and state behaviours.</summary>
public class KidAnimTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own Play and its own log.
    /// </summary>
    readonly Play _play = new Play();
    readonly List<string> _log = new List<string>();
    /// <summary>
    /// The handler is kept in a field so Dispose can remove the same delegate it added.
    /// </summary>
    readonly Application.LogCallback _catch;

    public KidAnimTests()
    {
        // Only the message text is kept; the stack and the log type are dropped, so asserts
        // compare exact text.
        _catch = (message, stack, type) => _log.Add(message);
        Application.logMessageReceived += _catch;
        _play.Load("Forest01");
        _play.Seconds(0.5f);
    }

    public void Dispose()
    {
        // Application.logMessageReceived is static. Without this line the handler would stay
        // registered, and later tests' messages would keep being added to this instance's list.
        Application.logMessageReceived -= _catch;
        // Engine.Reset sends no OnDisable: unhook the kid from the static wave event as a scene change would.
        if (Kid.instance) Kid.instance.Anim.enabled = false;
        _play.Dispose();
    }

    /// <summary>
    /// Fetched again from Kid.instance on each use, so it follows the kid of a newly loaded level.
    /// </summary>
    static Animator KidAnimator => Kid.instance.Anim.GetAnimator();
    /// <summary>
    /// This is the movement speed value held by the animator, which tests compare with KidAnim and
    /// controller speeds.
    /// </summary>
    static float Speed => KidAnimator.GetFloat(KidAnimHashIDs.hMovementSpeedFloat);
    /// <summary>
    /// Needs an exact whole-line match, so the same sound played at any object other than Kid does
    /// not count.
    /// </summary>
    bool Played(string sound) => _log.Contains("MasterAudio: play '" + sound + "' at Kid");

    static void Aim(Vector3 target)
    {
        // Sets the orientation three times, one frame each, recomputing it every time from the
        // current rig rotation and player position.
        for (int i = 0; i < 3; i++)
        {
            // Multiplying by the inverse of the rig rotation turns the world-space look rotation
            // into one relative to the camera rig.
            DeviceInput.Orientation = Quaternion.Inverse(TBCameraRig.instance.transform.rotation) * Quaternion.LookRotation(target - PlayerInput.instance.transform.position);
            Commands.Frames(1);
        }
    }

    /// <summary>The player holds the click on the ground by the kid, then leads it toward spot.</summary>
    void Lead(Vector3 spot, float seconds)
    {
        Vector3 kid = Kid.instance.transform.position;
        // The first aim is clamped to at most 1.5 units from the kid, so the click lands on the
        // ground near it. For example, a spot 2.5 units ahead is first aimed 1.5 ahead.
        Aim(kid + Vector3.ClampMagnitude(spot - kid, 1.5f));
        Commands.Run("click");
        // Then aims at the full spot while the click is held. With seconds = 0 the kid is left
        // held and still being led when Lead returns.
        Aim(spot);
        _play.Seconds(seconds);
    }

    /// <summary>Plays that many frames (the engine runs the IK pass), each followed by the state's behaviour update.</summary>
    void Animate(int frames, StateMachineBehaviour state)
    {
        // Each frame is played before the behaviour update, so the update reads that frame's
        // animator state.
        for (int i = 0; i < frames; i++)
        {
            _play.Frames(1);
            state.OnStateUpdate(KidAnimator, KidAnimator.GetCurrentAnimatorStateInfo(0), 0);
        }
    }

    /// <summary>
    /// The caller fills the fields on a fresh asset, and Instantiate returns a copy, so the
    /// behaviour under test is a clone carrying those values.
    /// </summary>
    static T Behaviour<T>(Action<T> serialized) where T : StateMachineBehaviour
    {
        T asset = ScriptableObject.CreateInstance<T>();
        serialized(asset);
        return UnityEngine.Object.Instantiate(asset);
    }

    // ---- the jobs ----

    [Fact]
    public void WalkingSetsTheSpeedAndStoppingSlowsItDamped()
    {
        // Leading 2.5 units ahead for half a second brings both the animator speed and KidAnim's
        // speed to 1.
        Lead(Kid.instance.transform.position + new Vector3(0f, 0f, 2.5f), 0.5f);
        Assert.Equal(1f, Speed);
        Assert.Equal(1f, Kid.instance.Anim.GetSpeed());
        Commands.Run("release");
        // Just after release the animator speed is still at least 0.1 above the controller's and
        // below 0.99, so it is damped rather than cut to 0. 0.6 s later it is under 0.02.
        Assert.InRange(Speed, Kid.instance.Controller.GetSpeed() + 0.1f, 0.99f);
        _play.Seconds(0.6f);
        Assert.True(Speed < 0.02f);
    }

    [Fact]
    public void ADropFiresTheDropTriggerAndTheLandingPlaysTheGroundsSoundAndEffect()
    {
        // One unit up leaves the kid ungrounded on the next frame, which fires the drop trigger.
        Kid.instance.transform.position += Vector3.up;
        _play.Frames(1);
        Assert.Contains(KidAnimHashIDs.dropTrigger, KidAnimator.standInTriggersSet);
        Assert.False(KidAnimator.GetBool(KidAnimHashIDs.groundedBool));
        _play.Seconds(0.5f);
        Assert.True(KidAnimator.GetBool(KidAnimHashIDs.groundedBool));
        Assert.True(Played("k_land_low") && Played("pc_foley_fs_jumpLand_grass"));
        Assert.NotNull(GameObject.Find("Kid-Landing-Small-Grass-VFX"));
    }

    [Fact]
    public void TheNervousZoneBlendsItsLayerInAndLeavingItReturnsToTheDefault()
    {
        // Walks to (0, 0, -4.5) first, then leads toward x 5 without waiting. It steps at most 300
        // frames until the emotion turns Nervous.
        Lead(new Vector3(0f, 0f, -4.5f), 2f);
        Lead(new Vector3(5f, 0f, -4.5f), 0f);
        for (int i = 0; i < 300 && KidEmotionController.GetCurrentEmotion() != KidEmotionController.Emotions.Nervous; i++) _play.Frames(1);
        Commands.Run("release");
        _play.Seconds(0.5f);
        // The emotion's enum value doubles as the animator layer index.
        float midway = KidAnimator.GetLayerWeight((int)KidEmotionController.Emotions.Nervous);
        // Half a second into the blend the Nervous layer is between 0.3 and 0.7, and by 1.1 s it
        // is at full weight.
        Assert.InRange(midway, 0.3f, 0.7f);
        _play.Seconds(0.6f);
        Assert.Equal(1f, KidAnimator.GetLayerWeight((int)KidEmotionController.Emotions.Nervous));

        // Leading back out to z -1 and waiting brings the emotion back to Normal with the layer at
        // 0.
        Lead(new Vector3(5f, 0f, -1f), 2.5f);
        _play.Seconds(1.1f);
        Assert.Equal(KidEmotionController.Emotions.Normal, KidEmotionController.GetCurrentEmotion());
        Assert.Equal(0f, KidAnimator.GetLayerWeight((int)KidEmotionController.Emotions.Nervous));
    }

    [Fact]
    public void AZoneThatOnlyChangesTheDefaultLeavesTheCurrentEmotionAlone()
    {
        EmotionTriggerZone zone = GameObject.Find("NervousZone").GetComponent<EmotionTriggerZone>();
        // The zone is set to change only the default emotion on entering, never the current one.
        zone.setCurrentEmotion = false;
        zone.setNewDefaultEmotion = zone.changeDefaultOnEnter = true;
        zone.enterDefaultEmotion = KidEmotionController.Emotions.Nervous;
        foreach (float z in new[] { -4.5f, 0f })                            // in, then out
        {
            Kid.instance.transform.position = new Vector3(5f, 0f, z);
            _play.Seconds(0.2f);
            Assert.Equal(KidEmotionController.Emotions.Normal, KidEmotionController.GetCurrentEmotion());
        }
    }

    [Fact]
    public void AChaserScaresTheKidAtOnceAndABlendInProgressRefusesANewOne()
    {
        int scared = (int)KidEmotionController.Emotions.Scared;
        // AddChaser sets Scared at once, with the layer already at full weight and no blend.
        Kid.instance.AddChaser();
        Assert.Equal(1f, KidAnimator.GetLayerWeight(scared));
        Assert.Equal(KidEmotionController.Emotions.Scared, KidEmotionController.GetCurrentEmotion());

        Kid.instance.RemoveChaser();
        _play.Seconds(0.5f);
        // Half a second after RemoveChaser the Scared layer is mid-blend. An AddChaser during that
        // blend is refused with the logged message, and the emotion stays Normal.
        Assert.InRange(KidAnimator.GetLayerWeight(scared), 0.3f, 0.7f);
        Kid.instance.AddChaser();
        Assert.Contains("Currently transitioning emotions. Cannot assign emotion Scared at this time.", _log);
        Assert.Equal(KidEmotionController.Emotions.Normal, KidEmotionController.GetCurrentEmotion());
        _play.Seconds(0.6f);
        Assert.Equal(0f, KidAnimator.GetLayerWeight(scared));
    }

    [Fact]
    public void ANewLevelsKidStartsCalmWhateverTheLastOneFelt()
    {
        Kid.instance.AddChaser();
        _play.Load("Forest01");
        // After the reload a new AddChaser reaches full Scared weight at once, so no blend was
        // left pending from the previous kid.
        Kid.instance.AddChaser();
        Assert.Equal(1f, KidAnimator.GetLayerWeight((int)KidEmotionController.Emotions.Scared));
    }

    [Fact]
    public void WalkingPastTheButterflyMakesTheKidReactLookAndPointAtIt()
    {
        Transform butterfly = GameObject.Find("Butterfly").transform;
        Lead(new Vector3(0f, 0f, -5f), 2f);
        Lead(new Vector3(9f, 0f, -5f), 0f);
        // Steps up to 600 frames until the butterfly becomes the attention target.
        for (int i = 0; i < 600 && Kid.instance.Controller.GetAttentionTarget() != butterfly; i++) _play.Frames(1);
        Commands.Run("release");
        Assert.Equal(butterfly, Kid.instance.Controller.GetAttentionTarget());
        Assert.Contains(KidAnimHashIDs.reactionTrigger, KidAnimator.standInTriggersSet);
        Assert.Equal(NormalAReactionTypes.CuriousPeak, KidAnimator.GetInteger(KidAnimHashIDs.reactionIndexInt));
        bool left = Kid.instance.Controller.IsPointingWithLeftHand();
        // The animator's mirror flag must match the hand the controller points with.
        Assert.Equal(left, KidAnimator.GetBool(KidAnimHashIDs.reactionMirrorBool));

        // Once the kid stands, the reaction state it blends into carries the pointing behaviour.
        _play.Seconds(0.3f);
        // After 60 frames of the pointing behaviour the look-at weight is above 0.9, within 0.2 of
        // the butterfly, and only the pointing hand has IK weight.
        Animate(60, ScriptableObject.CreateInstance<PointingAnimBehaviour>());
        Assert.True(KidAnimator.standInLookAtWeight.x > 0.9f);
        Assert.True(Vector3.Distance(KidAnimator.standInLookAtPosition, butterfly.position) < 0.2f);
        Assert.True(KidAnimator.GetIKPositionWeight(left ? AvatarIKGoal.LeftHand : AvatarIKGoal.RightHand) > 0.8f);
        Assert.Equal(0f, KidAnimator.GetIKPositionWeight(left ? AvatarIKGoal.RightHand : AvatarIKGoal.LeftHand), 2);
    }

    [Fact]
    public void TheWalkAndRunClipsStepsPlayTheGroundsWalkOrRunSoundByTheSpeed()
    {
        Vector3 start = Kid.instance.transform.position;
        // 3 units in 1 s sounds as a run on grass. After a stop, 1 unit over 1.5 s sounds as a
        // walk. The log is cleared in between, so each half checks only its own steps.
        Lead(start + new Vector3(0f, 0f, 3f), 1f);
        Assert.True(Played("pc_foley_fs_run_grass"));
        Assert.False(Played("pc_foley_fs_walk_grass"));
        Commands.Run("release");
        _play.Seconds(1f);
        _log.Clear();
        Lead(Kid.instance.transform.position + new Vector3(0f, 0f, 1f), 1.5f);
        Assert.True(Played("pc_foley_fs_walk_grass"));
        Assert.False(Played("pc_foley_fs_run_grass"));
    }

    [Fact]
    public void AQueuedDogInteractionPlaysOnceTheKidHasStoodStill()
    {
        KidDogInteractionHelper helper = UnityEngine.Object.FindObjectOfType<KidDogInteractionHelper>();
        helper.QueueDogInteraction(1);
        Lead(Kid.instance.transform.position + new Vector3(1f, 0f, 2f), 1f);
        Commands.Run("release");
        // 2.3 s after release no reaction has fired yet. By 2.7 s the dog is the attention target,
        // the reaction index is 3 and the dog is in KidInteraction 1.
        _play.Seconds(2.3f);
        Assert.DoesNotContain(KidAnimHashIDs.reactionTrigger, KidAnimator.standInTriggersSet);
        _play.Seconds(0.4f);
        Assert.Equal(Dog.instance.transform, Kid.instance.Controller.GetAttentionTarget());
        Assert.Equal(3, KidAnimator.GetInteger(KidAnimHashIDs.reactionIndexInt));
        Assert.Contains(KidAnimHashIDs.reactionTrigger, KidAnimator.standInTriggersSet);
        Assert.True(Dog.instance.GetComponent<NPCController>().animator.GetCurrentAnimatorStateInfo(0).IsName("KidInteraction 1"));
    }

    [Fact]
    public void AQueuedDogInteractionOutlastsTheHelperBeingSwitchedOffAndOn()
    {
        KidDogInteractionHelper helper = UnityEngine.Object.FindObjectOfType<KidDogInteractionHelper>();
        helper.QueueDogInteraction(2);
        // Turning the helper off and on must not drop the queued interaction 2.
        helper.enabled = false;
        helper.enabled = true;
        Lead(Kid.instance.transform.position + new Vector3(1f, 0f, 2f), 1f);
        Commands.Run("release");
        _play.Seconds(2.7f);
        Assert.True(Dog.instance.GetComponent<NPCController>().animator.GetCurrentAnimatorStateInfo(0).IsName("KidInteraction 2"));
    }

    [Fact]
    public void UsingALeverReadiesTheVariantsClipAndTheKidsAnimationEventResumesIt()
    {
        KidLever lever = LevelScene.DoorLever;
        Animation clips = lever.leverAnimation.GetComponent<Animation>();
        Kid.instance.SetTargetObject(lever);
        Kid.instance.Anim.forceVariant = 1;
        // With the lever targeted and variant 1 forced, starting the interaction sets the variant
        // at once, but the lever clip only plays once KidLeverClipEvents.ResumeTime has passed.
        Kid.instance.StartCoroutine(Kid.instance.Interact(KidInteractiveObject.Animations.UseLever));
        Assert.Equal(1, KidAnimator.GetInteger(KidAnimHashIDs.interactionVariantInt));
        Assert.False(clips.isPlaying);
        _play.Seconds(KidLeverClipEvents.ResumeTime + 0.1f);
        Assert.True(clips.IsPlaying("LeverPull"));
    }

    // ---- the rules they rest on ----

    [Fact]
    public void AQuickStopFiresTheSuddenStopAtMostOncePerFifthOfASecondSizedByTheSpeedCut()
    {
        KidAnim anim = Kid.instance.Anim;
        // Counts the sudden stop triggers set so far.
        int Stops() => KidAnimator.standInTriggersSet.FindAll(h => h == KidAnimHashIDs.suddenStopTrigger).Count;
        anim.SetSpeed(1f);
        // A quick stop from 1 drops the speed to 0 at once with stop size 1.
        anim.SetSpeed(0f, true);
        Assert.Equal(0f, Speed);
        Assert.Equal(1, KidAnimator.GetInteger(KidAnimHashIDs.suddenStopSizeInt));
        anim.SetSpeed(0.5f);
        // A second stop straight away, cutting from 0.5, adds no trigger because it falls within
        // the fifth of a second.
        anim.SetSpeed(0f, true);
        Assert.Equal(1, Stops());
        _play.Seconds(0.25f);
        anim.SetSpeed(0.5f);
        // 0.25 s later the stop fires again, and the smaller 0.5 cut gives size 0.
        anim.SetSpeed(0f, true);
        Assert.Equal(2, Stops());
        Assert.Equal(0, KidAnimator.GetInteger(KidAnimHashIDs.suddenStopSizeInt));
    }

    [Fact]
    public void ALandingAfterMoreThanAThirdOfASecondIsHardAndOnlyGrassWoodAndRockGetFoley()
    {
        KidAnim anim = Kid.instance.Anim;
        GameObject ground = Kid.instance.Controller.GetCurrentGroundObject();
        // Retagging the ground object picks the surface the landing uses.
        ground.tag = "SurfaceWood";
        anim.SetGrounded(false);
        // 0.35 s in the air is over a third of a second, so the landing is hard: k_land_high plus
        // the big wood foley and its effect.
        _play.Seconds(0.35f);
        anim.SetGrounded(true);
        Assert.True(Played("k_land_high") && Played("pc_foley_fs_jumpLandBig_wood"));
        Assert.NotNull(GameObject.Find("Kid-Landing-Big-Wood-VFX"));

        ground.tag = "SurfaceMetal";
        _log.Clear();
        anim.SetGrounded(false);
        // An instant landing on metal logs only k_land_low, with no foley at all.
        anim.SetGrounded(true);
        Assert.Equal(new[] { "MasterAudio: play 'k_land_low' at Kid" }, _log.FindAll(l => l.EndsWith(" at Kid")));
    }

    [Fact]
    public void TheStepSoundComesFromTheSurfaceTagAndLaddersOnlySoundInWoodOrMetal()
    {
        GameObject kid = KidAnimator.gameObject;
        GameObject ground = Kid.instance.Controller.GetCurrentGroundObject();
        // Each surface tag maps to a sound suffix, and rock maps to stone. The tag is passed as
        // the assert message, so a failure names the tag.
        foreach ((string tag, string sound) in new[] { ("SurfaceWood", "wood"), ("SurfaceRock", "stone"), ("SurfaceDirt", "dirt"), ("SurfaceMetal", "metal") })
        {
            ground.tag = tag;
            kid.SendMessage("OnUnknownStep");
            Assert.True(Played("pc_foley_fs_walk_" + sound), tag);
        }
        Ladder ladder = UnityEngine.Object.FindObjectOfType<Ladder>();
        // Ladder steps read the tag of the controller's current ladder, not the ground's tag.
        Kid.instance.Controller.currentLadder = ladder;
        ladder.tag = "SurfaceMetal";
        kid.SendMessage("PlayLadderStepSound");
        Assert.True(Played("pc_foley_fs_ladder_metal"));

        _log.Clear();
        ground.tag = "Untagged";
        kid.SendMessage("OnUnknownStep");
        ladder.tag = "SurfaceGrass";
        kid.SendMessage("PlayLadderStepSound");
        // Untagged ground and a grass ladder both stay silent.
        Assert.DoesNotContain(_log, l => l.EndsWith(" at Kid"));
    }

    [Fact]
    public void AClimbStepWithNoGroundObjectSoundsTheSurfaceBelow()
    {
        // Lifted and ungrounded, the kid has no ground object, yet a climb step still plays the
        // grass walk sound of the surface below.
        Kid.instance.transform.position += Vector3.up;
        _play.Frames(1);
        Assert.False(Kid.instance.Controller.IsGrounded());
        Kid.instance.Controller.SetClimbing(true);
        KidAnimator.gameObject.SendMessage("OnClimbStep");
        Assert.True(Played("pc_foley_fs_walk_grass"));
    }

    [Fact]
    public void TheInteractionVariantIsRandomWithinItsCountUnlessAForcedOneFitsIt()
    {
        KidAnim anim = Kid.instance.Anim;
        HashSet<int> Variants()
        {
            HashSet<int> seen = new HashSet<int>();
            for (int i = 0; i < 40; i++)
            {
                // MoveNext runs the Interact coroutine only up to its first yield. That is enough
                // to set the parameters read here, and 40 calls are enough to see both variants.
                anim.Interact(KidInteractiveObject.Animations.CrankVertical).MoveNext();
                seen.Add(KidAnimator.GetInteger(KidAnimHashIDs.interactionVariantInt));
            }
            return seen;
        }
        // CrankVertical has two variants, 0 and 1. Forcing 1 always picks 1, while forcing 2,
        // outside that count, falls back to a random pick.
        Assert.Equal(new HashSet<int> { 0, 1 }, Variants());
        Assert.Equal((int)KidInteractiveObject.Animations.CrankVertical, KidAnimator.GetInteger(KidAnimHashIDs.interactionIndexInt));
        anim.forceVariant = 1;
        Assert.Equal(new HashSet<int> { 1 }, Variants());
        anim.forceVariant = 2;
        Assert.Equal(new HashSet<int> { 0, 1 }, Variants());
    }

    [Fact]
    public void ATimedAttentionTargetLetsGoAfterItsTimeUnlessAnotherHasTakenOver()
    {
        KidAttentionTarget butterfly = GameObject.Find("Butterfly").GetComponent<KidAttentionTarget>();
        butterfly.SetThisAsAttentionTargetForDurationNoRotate(1f);
        Assert.Equal(butterfly.transform, Kid.instance.Controller.GetAttentionTarget());
        // At 1.1 s the 1 s timed target has been cleared to null.
        _play.Seconds(1.1f);
        Assert.Null(Kid.instance.Controller.GetAttentionTarget());

        butterfly.SetThisAsAttentionTargetForDurationNoRotate(1f);
        // A target set in between is kept when the butterfly's timer ends.
        Kid.instance.Controller.SetAttentionTarget(Dog.instance.transform, false);
        _play.Seconds(1.1f);
        Assert.Equal(Dog.instance.transform, Kid.instance.Controller.GetAttentionTarget());
    }

    // ---- the state behaviours, called as Unity's animator would ----

    [Fact]
    public void ClimbAndHopStatesMatchTheKidToItsJumpTargetAndToggleClimbing()
    {
        Animator a = KidAnimator;
        KidController controller = Kid.instance.Controller;
        ClimbAnimBehaviour climb = Behaviour<ClimbAnimBehaviour>(b => { b.climbHeight = ClimbHeights.Medium; b.avatarTarget = AvatarTarget.LeftHand; });
        // Entering with medium height and the left hand sets climbing. It matches the jump-to
        // position on y and z only, between normalized times 0.3 and 0.66, and exiting clears
        // climbing.
        climb.OnStateEnter(a, a.GetCurrentAnimatorStateInfo(0), 0);
        Assert.True(controller.IsClimbing());
        MatchTargetRecord match = a.standInLastMatchTarget.Value;
        Assert.Equal(controller.GetJumpToPosition(), match.matchPosition);
        Assert.Equal(AvatarTarget.LeftHand, match.targetBodyPart);
        Assert.Equal(new Vector3(0f, 1f, 1f), match.weightMask.positionXYZWeight);
        Assert.Equal((0.3f, 0.66f), (match.startNormalizedTime, match.targetNormalizedTime));
        climb.OnStateExit(a, a.GetCurrentAnimatorStateInfo(0), 0);
        Assert.False(controller.IsClimbing());

        HopAnimBehavior hop = Behaviour<HopAnimBehavior>(b => b.climbHeight = ClimbHeights.Low);
        // Clearing the last match target lets the test tell whether a given update set a new one.
        a.standInLastMatchTarget = null;
        a.CrossFade("Hop", 0.25f, 0);
        hop.OnStateEnter(a, a.GetCurrentAnimatorStateInfo(0), 0);
        // No match is set during the cross-fade into Hop. After 0.3 s one is set with start time
        // 0.26, and a further update does not set it again.
        hop.OnStateUpdate(a, a.GetCurrentAnimatorStateInfo(0), 0);
        Assert.Null(a.standInLastMatchTarget);
        _play.Seconds(0.3f);
        hop.OnStateUpdate(a, a.GetCurrentAnimatorStateInfo(0), 0);
        Assert.Equal(0.26f, a.standInLastMatchTarget.Value.startNormalizedTime);
        a.standInLastMatchTarget = null;
        hop.OnStateUpdate(a, a.GetCurrentAnimatorStateInfo(0), 0);
        Assert.Null(a.standInLastMatchTarget);
    }

    [Fact]
    public void TheLegLayerFollowsItsTransitionAndPointingWaitsForTheBaseLayer()
    {
        Animator a = KidAnimator;
        int legs = (int)animationLayers.animLegLayer;
        LegLayerAnimBehaviour leg = ScriptableObject.CreateInstance<LegLayerAnimBehaviour>();
        a.CrossFade("TurnInPlace", 0.4f, legs);
        _play.Seconds(0.1f);
        leg.OnStateUpdate(a, a.GetCurrentAnimatorStateInfo(legs), legs);
        float rising = a.GetAnimatorTransitionInfo(legs).normalizedTime;
        // While fading into TurnInPlace the leg layer weight follows the transition's normalized
        // time. While fading back to Idle it is one minus that, and exit sets it to 0.
        Assert.Equal(rising, a.GetLayerWeight(legs));
        a.CrossFade("Idle", 0.4f, legs);
        _play.Seconds(0.1f);
        leg.OnStateUpdate(a, a.GetCurrentAnimatorStateInfo(legs), legs);
        Assert.Equal(1f - a.GetAnimatorTransitionInfo(legs).normalizedTime, a.GetLayerWeight(legs));
        leg.OnStateExit(a, a.GetCurrentAnimatorStateInfo(legs), legs);
        Assert.Equal(0f, a.GetLayerWeight(legs));

        PointingAnimBehaviour point = ScriptableObject.CreateInstance<PointingAnimBehaviour>();
        a.CrossFade("Point", 0.25f, 0);
        // Pointing is not set during the 0.25 s cross-fade into Point, and it is set once the base
        // layer has been in the state for 0.3 s.
        point.OnStateUpdate(a, a.GetCurrentAnimatorStateInfo(0), 0);
        Assert.False(Kid.instance.Controller.IsPointing());
        _play.Seconds(0.3f);
        point.OnStateUpdate(a, a.GetCurrentAnimatorStateInfo(0), 0);
        Assert.True(Kid.instance.Controller.IsPointing());
    }

    [Fact]
    public void AnIdleThatLetsTheKidLookAtThePlayerLetsItAnswerTheirWave()
    {
        CanLookAtPlayerBehaviour idle = ScriptableObject.CreateInstance<CanLookAtPlayerBehaviour>();
        for (int i = 0; i < 100; i++)
        {
            idle.OnStateUpdate(KidAnimator, KidAnimator.GetCurrentAnimatorStateInfo(0), 0);
            _play.Frames(1);
        }
        // After 100 updates the camera rig center is the attention target and interacting with the
        // player is allowed.
        Assert.Equal(TBCameraRig.instance.GetTBCenter(), Kid.instance.Controller.GetAttentionTarget());
        Assert.True(KidAnimator.GetBool(KidAnimHashIDs.canInteractWithPlayerBool));
        for (int i = 0; i < 8; i++)
        {
            // Swinging the orientation between +30 and -30 degrees every 3 frames, 8 times, counts
            // as a wave and sets the interaction trigger.
            DeviceInput.Orientation = Quaternion.Euler(0f, i % 2 == 0 ? 30f : -30f, 0f);
            _play.Frames(3);
        }
        Assert.Contains(KidAnimHashIDs.interactWithPlayerTrigger, KidAnimator.standInTriggersSet);
    }

    [Fact]
    public void EnterBehavioursRollTheirChancesClearTriggersAndPlaySounds()
    {
        Animator a = KidAnimator;
        AnimatorStateInfo state = a.GetCurrentAnimatorStateInfo(0);
        InteractWithPlayerBehaviour wave = Behaviour<InteractWithPlayerBehaviour>(b => b.chanceToWave = 1f);
        wave.OnStateEnter(a, state, 0);
        // Even with chanceToWave at 1, the trigger is only set after
        // SetCanInteractWithPlayer(true).
        Assert.DoesNotContain(KidAnimHashIDs.interactWithPlayerTrigger, a.standInTriggersSet);
        Kid.instance.Anim.SetCanInteractWithPlayer(true);
        wave.OnStateEnter(a, state, 0);
        Assert.Contains(KidAnimHashIDs.interactWithPlayerTrigger, a.standInTriggersSet);

        RandomizedAnimBehaviour idles = Behaviour<RandomizedAnimBehaviour>(b => { b.animationParameter = "idleVariantInt"; b.randomAnimCount = 3; b.chanceOfRandomAnim = 1f; });
        HashSet<int> seen = new HashSet<int>();
        for (int i = 0; i < 60; i++)
        {
            idles.OnStateEnter(a, state, 0);
            seen.Add(a.GetInteger("idleVariantInt"));
        }
        // With a count of 3 and chance 1, 60 entries land on 1, 2 and 3 and never on 0. With
        // chance 0 the entry writes 0.
        Assert.Equal(new HashSet<int> { 1, 2, 3 }, seen);
        idles.chanceOfRandomAnim = 0f;
        idles.OnStateEnter(a, state, 0);
        Assert.Equal(0, a.GetInteger("idleVariantInt"));

        ClearTrigger clear = Behaviour<ClearTrigger>(b => { b.onStateExit = true; b.triggerToClearOnExit = "interruptTrigger"; });
        Kid.instance.Anim.Interrupt();
        clear.OnStateEnter(a, state, 0);
        // Interrupt sets the trigger. Entering ClearTrigger keeps it, and exiting with onStateExit
        // set clears it.
        Assert.True(a.GetBool(KidAnimHashIDs.interruptTrigger));
        clear.OnStateExit(a, state, 0);
        Assert.False(a.GetBool(KidAnimHashIDs.interruptTrigger));

        Behaviour<PlaySoundOnEnterBehavior>(b => b.soundName = "k_giggle").OnStateEnter(a, state, 0);
        Assert.True(Played("k_giggle"));
    }

    [Fact]
    public void LosingBalanceNeedsSpeedAndThenRestsForItsCooldown()
    {
        Animator a = KidAnimator;
        LoseBalanceBehaviour balance = Behaviour<LoseBalanceBehaviour>(b => b.loseBalanceCooldownTime = 1f);
        int Stumbles() => a.standInTriggersSet.FindAll(h => h == KidAnimHashIDs.loseBalanceTrigger).Count;
        void Walk(int frames)
        {
            a.SetFloat(KidAnimHashIDs.hMovementSpeedFloat, 1f);
            // Stops once two stumbles are counted. The first Walk gives exactly one, so the
            // cooldown blocks any second stumble until 1.1 s has passed.
            for (int i = 0; i < frames && Stumbles() < 2; i++) balance.OnStateUpdate(a, a.GetCurrentAnimatorStateInfo(0), 0);
        }
        // The speed is still 0 here, so 20000 updates bring no stumble.
        for (int i = 0; i < 20000; i++) balance.OnStateUpdate(a, a.GetCurrentAnimatorStateInfo(0), 0);
        Assert.Equal(0, Stumbles());
        Walk(20000);
        Assert.Equal(1, Stumbles());
        _play.Seconds(1.1f);
        Walk(20000);
        Assert.Equal(2, Stumbles());
    }
}
