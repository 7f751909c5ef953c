/*
 * Drives whole levels and hand-built scripted sequences through a Play harness that loads a scene
 * and advances simulated time in seconds or single frames. It then checks animator states,
 * positions, tutorial text and which group events fired. The level tests move the kid with
 * ItemTests.Send and aim with KidCoreTests.Aim, so the order of sends and time steps decides what
 * the kid walks through. The Sequence helper builds a three-group sequence whose events append
 * group names to a list. The last three tests compare that list after Play, PlayNextActionGroup
 * and the conditional call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Scripted sequences and tutorials.
/// </summary>
public class SequenceTests
{
    /// <summary>
    /// Reads the shared tutorial bubble's label, which the tests compare with localized strings or
    /// a literal.
    /// </summary>
    static string Text() { return TutorialMessage.instance.text.text; }

    /// <summary>
    /// Uses activeSelf, so only the bubble object's own flag counts, not its parents' state.
    /// </summary>
    static bool BubbleShown() { return TutorialMessage.instance.bubble.gameObject.activeSelf; }

    [Fact]
    public void TheGateSequencePlaysItsGroupsInOrderAndTheUnlockSkipsTheWait()
    {
        using var play = new Play();
        play.Load("Forest02");
        play.Seconds(0.5f);
        // Groups come back in hierarchy order: index 0 must finish with the dog at its spot, index
        // 1 ends the wait loop, and index 2 must still be pending.
        ScriptedActionGroup[] groups = LevelScene.GateSequence.GetComponentsInChildren<ScriptedActionGroup>();
        Transform dog = Object.FindObjectOfType<Dog>().transform;
        float gateAtBark = -1f;
        // Records the gate's height at the moment a log message naming 'dog_bark' arrives; if it
        // never arrives the value stays -1 and the check against 1 fails.
        Application.LogCallback onLog = (m, s, t) => { if (m.Contains("'dog_bark'")) gateAtBark = LevelScene.KeyGate.transform.position.y; };
        Application.logMessageReceived += onLog;
        ItemTests.Send(GameObject.Find("Key"));
        play.Seconds(6f);
        // On the way to the lock the kid walks into the sequence's zone; the unlock skips the dog's wait.
        ItemTests.Send(GameObject.Find("KeyLock"));
        // -1 means not yet measured; the distance is taken only on the first frame on which group
        // 0 reports complete.
        float dogFromSpot = -1f;
        // Caps the wait at 960 single-frame steps (60 * 16, sixteen seconds at 60 frames per
        // second) and stops early once group 1 completes.
        for (int i = 0; i < 60 * 16 && !groups[1].IsComplete(); i++)
        {
            play.Frames(1);
            if (groups[0].IsComplete() && dogFromSpot < 0f) dogFromSpot = Vector3.Distance(dog.position, GameObject.Find("DogGateSpot").transform.position);
        }
        // Removed right after the loop so the static log event stops calling into this test's
        // closure.
        Application.logMessageReceived -= onLog;
        // Gate heights are compared to two decimal places: 1 at the bark, 3 once group 1 is done.
        Assert.Equal(1f, gateAtBark, 2);
        Assert.InRange(dogFromSpot, 0f, 0.5f);
        Assert.Equal(3f, LevelScene.KeyGate.transform.position.y, 2);
        // Vector3 equality in Unity is approximate, so the dust effect's position need only be
        // within a tiny tolerance of (4.2, 0, 8).
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "VFX-Gate-Dust" && t.position == new Vector3(4.2f, 0f, 8f));
        Assert.False(groups[2].IsComplete());
        // The include-inactive overload is needed here because the follow AI's object is switched
        // off right after group 1.
        Assert.True(dog.GetComponentInChildren<NPCFollowAI>(true).gameObject.activeSelf == false);
        play.Seconds(0.6f);
        Assert.True(dog.GetComponentInChildren<NPCFollowAI>().gameObject.activeSelf);
        // The dog goes back to following for good.
        play.Seconds(3f);
        Assert.True(dog.GetComponentInChildren<NPCFollowAI>().gameObject.activeSelf);
    }

    [Fact]
    public void TheOpenedGateHasTheKidPlayHisAnimationsInTurnThenWalkUpToIt()
    {
        using var play = new Play();
        play.Load("Forest02");
        play.Seconds(0.5f);
        Animator kid = Kid.instance.Anim.GetAnimator();
        ScriptedActionGroup opens = GameObject.Find("GateOpens").GetComponent<ScriptedActionGroup>();
        // Starts the sequence by hand instead of through the key, so the test does not depend on
        // the kid's walk.
        LevelScene.GateSequence.Play(0f);
        LevelScene.GateSequence.PlayNextActionGroup();                      // as the unlock does
        play.Seconds(0.5f);
        // States are compared by short-name hash on layer 0: Cheer half a second after the skip,
        // Wave one second after that, while GateOpens is still running.
        Assert.Equal(Animator.StringToHash("Cheer"), kid.GetCurrentAnimatorStateInfo(0).shortNameHash);
        play.Seconds(1f);
        Assert.Equal(Animator.StringToHash("Wave"), kid.GetCurrentAnimatorStateInfo(0).shortNameHash);
        Assert.False(opens.IsComplete());
        // Steps single frames, at most 600, until GateOpens completes; the kid must then stand
        // within 0.2 of KidGateSpot.
        for (int i = 0; i < 60 * 10 && !opens.IsComplete(); i++) play.Frames(1);
        Assert.True(Vector3.Distance(GameObject.Find("KidGateSpot").transform.position, Kid.instance.transform.position) < 0.2f);
    }

    [Fact]
    public void ATutorialTriggerEndsTheMovementLessonAndPromptsForTheTreasureIcon()
    {
        using var play = new Play();
        play.Load("Forest01");
        play.Seconds(0.5f);
        // Half a second after loading, the bubble must already show the first movement message.
        Assert.True(BubbleShown());
        Assert.Equal(I2.Loc.ScriptLocalization.Get("Tutorial_MovementStart_01"), Text());
        // Pointing at the kid brings the controller graphic with the click button lit.
        KidCoreTests.Aim(Kid.instance.GetComponent<Transform>().position + Vector3.up * 0.5f);
        play.Seconds(0.5f);
        Assert.Equal(I2.Loc.ScriptLocalization.Get("Tutorial_MovementStart_02"), Text());
        Assert.True(DaydreamControllerGraphic.instance.gameObject.activeSelf);
        // The controller graphic must hang under the bubble's top anchor, not merely be active.
        Assert.Same(TutorialMessage.instance.graphicTopAnchor, DaydreamControllerGraphic.instance.transform.parent);
        Assert.True(DaydreamControllerGraphic.instance.clickButtonHighlight.activeSelf);

        // The kid walks through the trigger on the way to the key.
        ItemTests.Send(GameObject.Find("Key"));
        play.Seconds(3f);
        // GameObject.Find returns null for destroyed or inactive objects, so the trigger must be
        // gone once the kid has walked through it.
        Assert.Null(GameObject.Find("IconTutorialTrigger"));
        Assert.Equal(I2.Loc.ScriptLocalization.Get("Tutorial_InteractionIconUsage_01"), Text());
        Assert.False(DaydreamControllerGraphic.instance.gameObject.activeSelf);
        KidTreasure treasure = Object.FindObjectOfType<KidTreasure>();
        Assert.True(TutorialLine.instance.line.enabled);
        // The tutorial line must end exactly on the treasure's action icon renderer.
        Assert.Equal(treasure.GetInteractionIcon().actionIconRenderer.transform.position, TutorialLine.instance.endMarker.position);

        // It ends when the player does what it asks: use the treasure's icon.
        play.Seconds(5f);
        // Sent five seconds later, showing that waiting alone does not close the prompt; only
        // using the treasure does.
        ItemTests.Send(treasure.gameObject);
        play.Seconds(0.5f);
        Assert.False(BubbleShown());
        Assert.False(TutorialLine.instance.line.enabled);
    }

    [Fact]
    public void TheBoltLessonAsksForTheBoltWhileThePlayerHoldsSomethingElse()
    {
        using var play = new Play();
        play.Load("Forest01");
        play.Seconds(2.5f);
        // Aims at the slab's handle, lets five frames pass for the pointer to settle, then clicks
        // so that the player holds the slab.
        KidCoreTests.Aim(GameObject.Find("StoneSlab").GetComponentInChildren<Handle>().transform.position);
        play.Frames(5);
        Commands.Run("click");
        play.Frames(2);
        Assert.NotNull(ReticleManager.instance.GetSelectedObject());
        // A bolt already in its slot, as the scene sets the lesson up; the player holds the slab.
        KidBoltSlot slot = new GameObject("BoltSlot").AddComponent<KidBoltSlot>();
        // The slot's collider is a trigger, so the bolt can overlap it.
        slot.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        Bolt bolt = new GameObject("Bolt").AddComponent<Bolt>();
        // Kinematic, so physics does not move the bolt out of the slot.
        bolt.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        bolt.gameObject.AddComponent<BoxCollider>();
        TutorialSequences lesson = new GameObject("BoltLesson").AddComponent<TutorialSequences>();
        lesson.sequence = TutorialSequences.Sequence.UseBolt;
        // Display positions are slot, bolt, slot, each wrapped in its own DisplayPositions entry.
        lesson.displayPositions = new[] { slot.transform, bolt.transform, slot.transform }.Select(t => new TutorialSequences.DisplayPositions { transform = t }).ToArray();
        // The equipped item is a horn, not the bolt, which is the case this lesson must still
        // handle.
        Player.instance.SetEquippedItem(new GameObject("Horn").AddComponent<ImaginaryItem>());
        lesson.StartSequence();
        // Stepped aside, so that a frame that never ends fails the test instead of holding it.
        Assert.True(Task.Run(() => play.Seconds(1.5f)).Wait(20000), "the frame never ended");
        // After the lesson starts, the bolt must still report being in its slot and the bubble
        // must read the literal "Grab the bolt".
        Assert.True(bolt.IsPlacedInSlot());
        Assert.Equal("Grab the bolt", Text());
    }

    [Fact]
    public void TheKidWalkingOffDuringTheFirstLogsStingerGivesTheMusicBack()
    {
        using var play = new Play();
        play.Load("Forest01");
        play.Frames(1);
        PlaylistController music = Object.FindObjectOfType<PlaylistController>();
        // The stinger's clip is ten seconds long (the group's audio data).
        AudioSource clip = MasterAudio.PlaySound("Stinger_Tiny").ActingVariation.VarAudio;
        // The variation started by PlaySound is stopped before its clip is swapped.
        clip.Stop();
        // 441000 samples at 44100 Hz in one channel make the ten-second clip the comment above
        // describes.
        clip.clip = AudioClip.Create("Stinger_Tiny", 441000, 1, 44100, false);
        FirstLogSequence log = new GameObject("FirstLogSequence").AddComponent<FirstLogSequence>();
        // The stinger type Tiny matches the "Stinger_Tiny" group whose clip was replaced.
        log.gameObject.AddComponent<StingerTrigger>().stingerType = StingerTrigger.StingerType.Tiny;
        // The key is both the log sequence's end attention point and the kid's next destination.
        log.endAttentionPoint = GameObject.Find("Key").transform;
        log.LogMoveEnd();
        play.Seconds(1f);
        // One second into the stinger the playlist is ducked to half volume.
        Assert.Equal(0.5f, music.PlaylistVolume);
        ItemTests.Send(GameObject.Find("Key"));
        // 1 + 4 = 5 seconds have passed, well inside the ten-second clip, so the volume can only
        // be back at 1 because the kid walked off.
        play.Seconds(4f);
        Assert.False(log.gameObject.activeSelf);
        Assert.Equal(1f, music.PlaylistVolume);
    }

    /// <summary>A sequence of three groups built as a scene would: A (interruptable) waits forever, B (not
    /// interruptable) takes 1 s, C fires at once; each group's event writes its name.</summary>
    static ScriptedSequence Sequence(List<string> fired)
    {
        ScriptedSequence sequence = null;
        Engine.Loading(() =>
        {
            GameObject root = new GameObject("Sequence");
            sequence = root.AddComponent<ScriptedSequence>();
            // A's wait of -1 is the wait-forever case from the summary; B's is 1 second and C's is
            // 0.
            foreach ((string name, bool interruptable, float wait) in new[] { ("A", true, -1f), ("B", false, 1f), ("C", false, 0f) })
            {
                GameObject g = new GameObject(name);
                g.transform.SetParent(root.transform, false);
                g.AddComponent<ScriptedActionGroup>().interruptable = interruptable;
                // Each group gets its event action first and its wait action second, in that
                // hierarchy order.
                GenericScriptedAction fire = new GameObject(name + "Event").AddComponent<GenericScriptedAction>();
                fire.transform.SetParent(g.transform, false);
                fire.eventTrigger = new GenericScriptedAction.EventTrigger { OnActionPlayed = new GenericScriptedAction.EventTrigger.TriggerEvent() };
                // The foreach tuple variables are fresh on each pass, so each listener captures
                // its own group name.
                fire.eventTrigger.OnActionPlayed.AddListener(() => fired.Add(name));
                GenericScriptedAction hold = new GameObject(name + "Wait").AddComponent<GenericScriptedAction>();
                hold.transform.SetParent(g.transform, false);
                hold.actionType = GenericScriptedAction.ActionType.Wait;
                hold.wait = new GenericScriptedAction.Wait { waitDuration = wait };
            }
        });
        // Steps one frame before returning, so callers start from a sequence whose objects have
        // existed for a frame.
        Commands.Frames(1);
        return sequence;
    }

    [Fact]
    public void GroupsPlayInOrderAndOnlyAnInterruptableGroupIsCutShort()
    {
        using var play = new Play();
        var fired = new List<string>();
        ScriptedSequence sequence = Sequence(fired);
        ScriptedActionGroup[] groups = sequence.GetComponentsInChildren<ScriptedActionGroup>();
        sequence.Play(0f);
        play.Seconds(2f);
        // Two seconds in, only A has fired, because A waits forever.
        Assert.Equal(new[] { "A" }, fired);
        // Calling Play again while the interruptable A is waiting cuts A short, and B fires within
        // two frames.
        sequence.Play(0f);
        play.Frames(2);
        Assert.True(groups[0].IsComplete());
        Assert.Equal(new[] { "A", "B" }, fired);
        // B is not interruptable, so this skip is ignored: half a second later B is unfinished and
        // C has not fired.
        sequence.PlayNextActionGroup();
        play.Seconds(0.5f);
        Assert.False(groups[1].IsComplete());
        Assert.Equal(new[] { "A", "B" }, fired);
        // At 1.5 seconds B's one-second wait has ended and C fires.
        play.Seconds(1f);
        Assert.Equal(new[] { "A", "B", "C" }, fired);
        Assert.True(groups[2].IsComplete());
    }

    [Fact]
    public void ACutShortGroupStopsItsActionsStillWaiting()
    {
        using var play = new Play();
        var fired = new List<string>();
        ScriptedSequence sequence = Sequence(fired);
        // Index 0 is A's event action; a one-second delay means it has not fired when A is cut at
        // half a second.
        sequence.GetComponentsInChildren<GenericScriptedAction>()[0].delay = 1f;
        sequence.Play(0f);
        play.Seconds(0.5f);
        sequence.PlayNextActionGroup();
        play.Seconds(2f);
        // A's delayed event never fires after the cut, leaving only B and C.
        Assert.Equal(new[] { "B", "C" }, fired);
    }

    [Fact]
    public void AnUnmetConditionDoesNotSkipAndAFinishedSequenceIgnoresPlay()
    {
        using var play = new Play();
        var fired = new List<string>();
        ScriptedSequence sequence = Sequence(fired);
        // The new condition starts out unmet; the following frame lets it and the sequence begin
        // before play.
        GenericCondition condition = new GameObject("Condition").AddComponent<GenericCondition>();
        play.Frames(1);
        sequence.Play(0f);
        play.Frames(2);
        // With the condition unmet, A stays in its endless wait and nothing further fires.
        sequence.PlayNextActionGroupConditionally(condition);
        play.Seconds(0.5f);
        Assert.Equal(new[] { "A" }, fired);
        condition.SetTrue();
        sequence.PlayNextActionGroupConditionally(condition);
        play.Seconds(2f);
        Assert.Equal(new[] { "A", "B", "C" }, fired);
        // Once C has finished, neither Play nor PlayNextActionGroup adds anything to the list.
        sequence.Play(0f);
        sequence.PlayNextActionGroup();
        play.Seconds(1f);
        Assert.Equal(new[] { "A", "B", "C" }, fired);
    }
}
