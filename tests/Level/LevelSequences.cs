// Stands in for the sequences part of a level's scene file: the gate sequence (the kid nears the
// locked gate: the dog runs to it and barks, waiting until the player has the gate unlocked; the gate
// rises, the kid cheers and walks up to it, the dog sniffs and goes back to following), the tutorial
// bubble with its line and graphics, and a tutorial trigger on the path, wired as the inspector would.
using DG.Tweening;
using UnityEngine;

public static partial class LevelScene
{
    /// <summary>
    /// Held in a static field so the trigger volume's listener further down can play it when the
    /// kid walks in; every call to BuildSequences replaces it with the new scene's sequence.
    /// </summary>
    public static ScriptedSequence GateSequence;
    /// <summary>
    /// The raise listener reads this static field when the action plays, not when it is built, so
    /// it moves whatever gate the field holds at that moment.
    /// </summary>
    public static GameObject KeyGate;

    /// <summary>
    /// Build calls this after BuildNPCs, and it depends on that order: FindObjectOfType&lt;Dog&gt;
    /// below returns null when no Dog is in the scene, and the GetComponent call on that result
    /// would then throw.
    /// </summary>
    static partial void BuildSequences()
    {
        BuildTutorialBubble();

        KeyGate = new GameObject("KeyGate");
        KeyGate.transform.position = new Vector3(4.2f, 1f, 8f);
        // A 3 by 2 panel 0.2 deep whose centre is at y 1, so its solid collider spans y 0 to 2,
        // standing across the path at z 8.
        KeyGate.AddComponent<BoxCollider>().size = new Vector3(3f, 2f, 0.2f);

        GameObject seq = new GameObject("GateSequence");
        GateSequence = seq.AddComponent<ScriptedSequence>();
        NPCController dog = Object.FindObjectOfType<Dog>().GetComponent<NPCController>();

        // The dog runs to the gate through a generic patrol AI of its own, barks and waits.
        GameObject wait = Group(seq, "DogWaitsAtGate", 0f, true);
        NPCPatrolAIGeneric run = NPCAI<NPCPatrolAIGeneric>(dog.gameObject, "ScriptedMove");
        // Both reactions are set to disable, and the empty checkpoint array gives this AI no route
        // of its own, so it does nothing beyond the scripted move to the gate.
        run.pathEndReaction = NPCPatrolAI.reactionEnum.disable;
        run.blockedReaction = NPCPatrolAI.reactionEnum.disable;
        run.checkpoint = new Transform[0];
        // dog.AI is an array, so the new AI is added by building a new array with it appended. It
        // lands after every AI the dog already had, and their indexes stay unchanged.
        dog.AI = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Append(dog.AI, run));
        CharacterScriptedAction toGate = Action<CharacterScriptedAction>(wait, "DogToGate");
        toGate.npcCharacter = dog;
        toGate.actionType = CharacterScriptedAction.ActionType.MoveToPoint;
        // DogGateSpot at x 2.5, z 7.5 is 1.7 to the left of the gate's centre line at x 4.2 and
        // half a unit in front of it.
        toGate.moveToPoint = new CharacterScriptedAction.MoveToPoint { destinationLocation = Marker("DogGateSpot", new Vector3(2.5f, 0f, 7.5f)) };
        GenericScriptedAction bark = Action<GenericScriptedAction>(wait, "Bark");
        bark.actionType = GenericScriptedAction.ActionType.PlaySound;
        bark.delay = 1f;
        bark.playSound = new GenericScriptedAction.PlaySound { soundName = "dog_bark", location = dog.transform };
        GenericScriptedAction hold = Action<GenericScriptedAction>(wait, "UntilUnlocked");
        hold.actionType = GenericScriptedAction.ActionType.Wait;
        // A wait with a negative duration. This first group is the only one built with
        // interruptable true; GateOpens and DogFollowsAgain pass false.
        hold.wait = new GenericScriptedAction.Wait { waitDuration = -1f };

        GameObject open = Group(seq, "GateOpens", 0f, false);
        GenericScriptedAction raise = Action<GenericScriptedAction>(open, "RaiseGate");
        // The event's one-second duration equals the length of the DOMoveY tween that the listener
        // starts. OnActionPlayed is created here so AddListener has an instance to add to.
        raise.eventTrigger = new GenericScriptedAction.EventTrigger { eventHasDuration = true, eventDuration = 1f, OnActionPlayed = new GenericScriptedAction.EventTrigger.TriggerEvent() };
        // The gate rises from y 1 to y 3 in one second. Its 2-high collider then spans y 2 to 4
        // instead of 0 to 2, which lifts it clear of the ground.
        raise.eventTrigger.OnActionPlayed.AddListener(() => KeyGate.transform.DOMoveY(3f, 1f));
        GenericScriptedAction dust = Action<GenericScriptedAction>(open, "GateDust");
        dust.actionType = GenericScriptedAction.ActionType.SpawnObject;
        // Vector3.down offsets the dust one unit below the gate's centre, which is ground level
        // while the gate still sits at y 1.
        dust.spawnObject = new GenericScriptedAction.SpawnObject { objectToSpawnName = "VFX-Gate-Dust", spawnLocation = KeyGate.transform, localPositionOffset = Vector3.down };
        KidScriptedAction cheer = Action<KidScriptedAction>(open, "KidCheers");
        cheer.actionType = KidScriptedAction.ActionType.PlayAnimationSequence;
        // The two states play in array order: Cheer, then Wave.
        cheer.playAnimation = new CharacterScriptedAction.PlayAnimationSequence { animations = new[] { new CharacterScriptedAction.PlayAnimationSequence.AnimDef { animationStateName = "Cheer" }, new CharacterScriptedAction.PlayAnimationSequence.AnimDef { animationStateName = "Wave" } } };
        KidScriptedAction kidToGate = Action<KidScriptedAction>(open, "KidToGate");
        kidToGate.delay = 2f;
        // KidGateSpot is on the gate's centre line at x 4.2, and at z 7.2 it stops 0.8 short of
        // the gate's plane at z 8.
        kidToGate.moveToPoint = new KidScriptedAction.MoveToPoint { destinationLocation = Marker("KidGateSpot", new Vector3(4.2f, 0f, 7.2f)) };
        CharacterScriptedAction sniff = Action<CharacterScriptedAction>(open, "DogSniffs");
        sniff.npcCharacter = dog;
        sniff.actionType = CharacterScriptedAction.ActionType.PlayAnimationSequence;
        // A single looping Sniff state that runs for 1.5 seconds.
        sniff.playAnimation = new CharacterScriptedAction.PlayAnimationSequence { animations = new[] { new CharacterScriptedAction.PlayAnimationSequence.AnimDef { animationStateName = "Sniff", loop = true, loopDuration = 1.5f } } };

        // The group starts half a second later than the other two, which both use a delay of 0.
        GameObject follow = Group(seq, "DogFollowsAgain", 0.5f, false);
        CharacterScriptedAction again = Action<CharacterScriptedAction>(follow, "FollowKid");
        again.npcCharacter = dog;
        again.actionType = CharacterScriptedAction.ActionType.EnableSpecificAI;
        // Passing true makes GetComponentInChildren also find the follow AI when its object is
        // inactive, which it can be at build time. The -1 enable duration is the same open-ended
        // value used for the wait above.
        again.specificAI = new CharacterScriptedAction.SpecificAI { ai = dog.GetComponentInChildren<NPCFollowAI>(true), untilPathEnd = false, aiEnableDuration = -1f };

        GameObject zone = new GameObject("GateSequenceTrigger");
        // The zone sits at z 6.4, between the start of the path and the gate at z 8, so the kid
        // crosses it before reaching the gate.
        zone.transform.position = new Vector3(2.5f, 1.1f, 6.4f);
        zone.AddComponent<BoxCollider>().isTrigger = true;
        // This is the same BoxCollider that was added on the line above, fetched again to set its
        // size.
        zone.GetComponent<BoxCollider>().size = new Vector3(2f, 1.8f, 0.6f);
        TriggerVolume volume = zone.AddComponent<TriggerVolume>();
        volume.OnEnter = new ObjectEvent();
        // The lambda reads the static GateSequence each time the kid enters the volume.
        volume.OnEnter.AddListener(() => GateSequence.Play(0f));

        // The first level teaches moving the kid; the trigger on the path ends that lesson and
        // starts the prompt to use the treasure's icon.
        TutorialSequences movement = null;
        // Only Forest01 gets the movement lesson. In every other scene movement stays null, so the
        // tutorial trigger below has no sequence to end.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Forest01")
        {
            movement = new GameObject("MovementTutorial").AddComponent<TutorialSequences>();
            movement.sequence = TutorialSequences.Sequence.MovementStart;
            movement.startOnLoad = true;
            movement.displayPositions = new TutorialSequences.DisplayPositions[3];
            // Three markers stacked 0.1 apart, at heights 1.8, 1.9 and 2.0, at x 1 and z 1.5.
            for (int i = 0; i < 3; i++)
                movement.displayPositions[i] = new TutorialSequences.DisplayPositions { transform = Marker("MovementBubble" + i, new Vector3(1f, 1.8f + 0.1f * i, 1.5f), movement.transform) };
        }
        TutorialSequences iconTutorial = new GameObject("InteractionIconTutorial").AddComponent<TutorialSequences>();
        iconTutorial.sequence = TutorialSequences.Sequence.InteractionIconUsage;
        iconTutorial.displayPositions = new TutorialSequences.DisplayPositions[2];
        // Slot 0 gets an entry with no transform, so the array has no null element; only slot 1
        // points at a marker.
        iconTutorial.displayPositions[0] = new TutorialSequences.DisplayPositions();
        iconTutorial.displayPositions[1] = new TutorialSequences.DisplayPositions { transform = Marker("IconTutorialBubble", new Vector3(1f, 2f, 5f), iconTutorial.transform) };
        // Kept in the static _iconTutorial field after the method returns.
        _iconTutorial = iconTutorial;
        GameObject trigger = new GameObject("IconTutorialTrigger");
        trigger.transform.position = new Vector3(0.5f, 0.6f, 4f);
        BoxCollider box = trigger.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(3f, 1f, 0.4f);
        TutorialTrigger tutorialTrigger = trigger.AddComponent<TutorialTrigger>();
        tutorialTrigger.sequenceToStart = iconTutorial;
        // This is null outside Forest01, as set above.
        tutorialTrigger.sequenceToEnd = movement;
    }

    static TutorialSequences _iconTutorial;

    /// <summary>
    /// Makes a named child of the sequence object that carries a ScriptedActionGroup with the given
    /// start delay and interruptable flag. It returns the GameObject so Action can hang that
    /// group's actions under it.
    /// </summary>
    static GameObject Group(GameObject sequence, string name, float delay, bool interruptable)
    {
        GameObject g = Child(sequence, name, Vector3.zero).gameObject;
        ScriptedActionGroup group = g.AddComponent<ScriptedActionGroup>();
        group.delay = delay;
        group.interruptable = interruptable;
        return g;
    }

    /// <summary>
    /// Each action gets its own named child object under its group, holding one component of type
    /// T, which the caller then fills in.
    /// </summary>
    static T Action<T>(GameObject group, string name) where T : ScriptedAction
    {
        return Child(group, name, Vector3.zero).gameObject.AddComponent<T>();
    }

    /// <summary>The tutorial bubble, its line and the controller and hand graphics it shows.</summary>
    static void BuildTutorialBubble()
    {
        GameObject bubbleRoot = new GameObject("TutorialMessage");
        TutorialMessage message = bubbleRoot.AddComponent<TutorialMessage>();
        message.bubble = Child(bubbleRoot, "Bubble", Vector3.zero);
        message.smallBackground = Child(message.bubble.gameObject, "SmallBackground", Vector3.zero).gameObject;
        message.mediumBackground = Child(message.bubble.gameObject, "MediumBackground", Vector3.zero).gameObject;
        message.text = Child(message.bubble.gameObject, "Text", Vector3.zero).gameObject.AddComponent<TextMesh>();
        message.textMiddleAnchor = Child(message.bubble.gameObject, "TextMiddle", Vector3.zero);
        // The text's bottom anchor sits 0.2 below the bubble's origin, and the graphic's top
        // anchor sits 0.3 above it.
        message.textBottomAnchor = Child(message.bubble.gameObject, "TextBottom", new Vector3(0f, -0.2f, 0f));
        message.graphicTopAnchor = Child(message.bubble.gameObject, "GraphicTop", new Vector3(0f, 0.3f, 0f));

        GameObject lineRoot = new GameObject("TutorialLine");
        TutorialLine line = lineRoot.AddComponent<TutorialLine>();
        line.line = lineRoot.AddComponent<LineRenderer>();
        // The LineRenderer is on the line's root object, and the end marker is a separate named
        // child of it.
        line.endMarker = Child(lineRoot, "EndMarker", Vector3.zero);

        GameObject controller = new GameObject("DaydreamControllerGraphic");
        DaydreamControllerGraphic graphic = controller.AddComponent<DaydreamControllerGraphic>();
        graphic.model = Child(controller, "Model", Vector3.zero);
        // The click, app and touchpad highlights are children of the model rather than of the
        // graphic's root.
        graphic.clickButtonHighlight = Child(graphic.model.gameObject, "ClickHighlight", Vector3.zero).gameObject;
        graphic.appButtonHighlight = Child(graphic.model.gameObject, "AppHighlight", Vector3.zero).gameObject;
        graphic.touchpadHighlight = Child(graphic.model.gameObject, "TouchpadHighlight", Vector3.zero).gameObject;
        new GameObject("HandGraphic").AddComponent<HandGraphic>();
    }
}
