// Stands in for the NPC part of a level scene file: the dog (its AIs, its animator with the
// animation-event receivers, the start sequence that sets it following the kid), a danger zone where
// the kid's path crosses the cart's track and, in the first
// camera zone, a spider patrolling a two-waypoint path along the right edge, beyond the ledge; a crow perched on the
// stone slab, which flies off when the slab is grabbed.
using DarkTonic.MasterAudio;
using UnityEngine;

public static partial class LevelScene
{
    static partial void BuildNPCs()
    {
        BuildDog(new Vector3(-1.5f, 0f, -1f));
        BuildSpider(new Vector3(8.5f, 0f, 11f), new Vector3(8.5f, 0f, 18f));
        BuildCrow(Slab);
        BuildTrackDangerZone(Cart);
    }

    /// <summary>Where the kid's path crosses the cart's track: while the cart is held the kid is sent off the rails, and the cart waits for it.</summary>
    static void BuildTrackDangerZone(PlayerInteractiveObject cart)
    {
        GameObject zone = new GameObject("TrackDangerZone");
        zone.transform.SetParent(ZoneA, false);
        zone.transform.position = new Vector3(-1f, 0.5f, -4.5f);
        BoxCollider box = zone.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(1.5f, 1f, 1.2f);
        DangerZone danger = zone.AddComponent<DangerZone>();
        danger.safeZone = new[] { Marker("SafeSpot_North", new Vector3(-1f, 0f, -3.3f), zone.transform), Marker("SafeSpot_South", new Vector3(-1f, 0f, -5.7f), zone.transform) };
        cart.dangerZones.Add(danger);
    }

    static void BuildCrow(PlayerInteractiveObject perch)
    {
        GameObject crow = new GameObject("Crow");
        crow.transform.SetParent(perch.transform, false);
        crow.transform.localPosition = new Vector3(0.4f, 0.5f, 0.3f);
        GameObject model = Child(crow, "CrowModel", Vector3.zero).gameObject;
        model.AddComponent<Animation>();
        model.AddComponent<BirdAnimEvents>().beak = Child(model, "Beak", new Vector3(0f, 0.2f, 0.15f));
        BirdLegacyAnim anim = crow.AddComponent<BirdLegacyAnim>();
        string[] clips = { "walk", "idle_peck", "perch_idle", "takeoff", "fly_off", "squawk", "threat" };
        anim.animationDefs = new LegacyAnim.AnimationDef[clips.Length];
        for (int i = 0; i < clips.Length; i++)
        {
            AnimationClip clip = new AnimationClip { name = clips[i], legacy = true };
            clip.SetCurve("", typeof(Transform), "localPosition.y", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1.5f, 0f)));
            anim.animationDefs[i] = new LegacyAnim.AnimationDef { animName = clips[i], animClip = clip };
        }
        anim.animationGroups = new[]
        {
            new LegacyAnim.AnimGroup { groupName = "Idle", anims = new[] { "idle_peck" } },
            new LegacyAnim.AnimGroup { groupName = "PerchIdle", anims = new[] { "perch_idle" } },
            new LegacyAnim.AnimGroup { groupName = "FlyAway", anims = new[] { "takeoff", "fly_off" } },
            new LegacyAnim.AnimGroup { groupName = "Squawk", anims = new[] { "squawk" } },
            new LegacyAnim.AnimGroup { groupName = "Threat", anims = new[] { "threat" } },
        };
        AmbientBird bird = crow.AddComponent<AmbientBird>();
        bird.reactionInteractiveObjects = new[] { new AmbientBird.ReactionInteractiveObject { interactiveObject = perch, reactOnMove = true } };
    }

    static void BuildDog(Vector3 position)
    {
        GameObject dog = new GameObject("Dog");
        dog.layer = Layers.kid;
        dog.transform.position = position;
        dog.AddComponent<Rigidbody>().isKinematic = true;
        CharacterController cc = dog.AddComponent<CharacterController>();
        cc.radius = 0.2f;
        cc.height = 0.6f;
        cc.center = new Vector3(0f, 0.3f, 0f);
        NPCController npc = dog.AddComponent<NPCController>();
        npc.groundMask = (1 << Layers.ground) | (1 << Layers.obstacles) | (1 << Layers.narrowGround) | (1 << Layers.noClimb);
        npc.feelerMask = ~((1 << Layers.kid) | (1 << Layers.kidInteraction));
        npc.maxSpeed = 2f;

        GameObject model = Child(dog, "DogModel", Vector3.zero).gameObject;
        npc.animator = model.AddComponent<Animator>();
        Child(model, "DogMesh", Vector3.zero).gameObject.AddComponent<SkinnedMeshRenderer>();
        model.AddComponent<DogAnimEvents>();
        Child(dog, "KidAttentionTarget", new Vector3(0f, 0.4f, 0f));
        dog.AddComponent<Dog>();

        NPCFollowAI follow = NPCAI<NPCFollowAI>(dog, "FollowKid");
        follow.targetKid = true;
        follow.continuous = true;
        NPCPatrolAI patrol = NPCAI<NPCPatrolAI>(dog, "PatrolLogs");
        patrol.checkpoint = new[] { Marker("DogCheckpoint_0", new Vector3(-4f, 0f, 2f)), Marker("DogCheckpoint_1", new Vector3(-4f, 0f, -2f)) };
        patrol.pathEndReaction = NPCPatrolAI.reactionEnum.loop;
        patrol.blockedReaction = NPCPatrolAI.reactionEnum.reverse;
        NPCWaitAI sit = NPCAI<NPCWaitAI>(dog, "Sit");
        sit.waitTime = 2f;
        // The clearing ahead (z 8..12): sniffing about a spot, roaming between three spots, keeping to the spot nearest the kid.
        NPCWanderAI sniff = NPCAI<NPCWanderAI>(dog, "Sniff");
        sniff.target = Marker("SniffSpot", new Vector3(-1.5f, 0f, 9.5f));
        sniff.radius = 1.5f;
        Transform[] spots = { Marker("DogSpot_0", new Vector3(-2f, 0f, 8.5f)), Marker("DogSpot_1", new Vector3(-0.5f, 0f, 10f)), Marker("DogSpot_2", new Vector3(-2.5f, 0f, 11.5f)) };
        NPCNearestNodeAI roam = NPCAI<NPCNearestNodeAI>(dog, "Roam");
        roam.checkpoint = spots;
        NPCNearestNodeToTargetAI keep = NPCAI<NPCNearestNodeToTargetAI>(dog, "KeepNearKid");
        keep.checkpoint = spots;
        keep.targetKid = true;
        keep.pathEndReaction = keep.blockedReaction = NPCNearestNodeToTargetAI.reactionEnum.keepMoving;
        // Told to flip a lever (its clip's FlipLever event flips the dog's target lever), then back to the kid.
        NPCPlayAnimationAI pull = NPCAI<NPCPlayAnimationAI>(dog, "PullLever");
        pull.parameter = "PullLever";
        pull.waitTime = 1.5f;
        NPCEnableAIAI back = NPCAI<NPCEnableAIAI>(dog, "BackToKid");
        back.AI = new BaseNPCAI[] { follow };
        back.disableSelf = true;
        back.waitTime = 1f;
        npc.AI = new BaseNPCAI[] { follow, patrol, sit, sniff, roam, keep, pull, back };

        // Voice: SoundGroupManager loads the dog's sound groups when the dog wakes.
        GameObject voice = Prefab("DogSounds");
        Object.FindObjectOfType<SoundGroupManager>().npcGroups.Add(new SoundGroupManager.NPCSoundGroup { npc = NPCType.Dog, group = voice.AddComponent<DynamicSoundGroupCreator>() });

        // The level's start sequence: the dog follows the kid for good.
        GameObject sequence = new GameObject("DogStartSequence");
        sequence.AddComponent<ScriptedSequence>().playOnSceneStart = true;
        GameObject group = Child(sequence, "FollowKid", Vector3.zero).gameObject;
        group.AddComponent<ScriptedActionGroup>();
        CharacterScriptedAction action = Child(group, "EnableFollow", Vector3.zero).gameObject.AddComponent<CharacterScriptedAction>();
        action.npcCharacter = npc;
        action.actionType = CharacterScriptedAction.ActionType.EnableSpecificAI;
        action.specificAI = new CharacterScriptedAction.SpecificAI { ai = follow, untilPathEnd = false, aiEnableDuration = -1f };
    }

    /// <summary>An AI of an NPC on its own (inactive) child, with empty proximity triggers as the inspector leaves them.</summary>
    static T NPCAI<T>(GameObject npc, string name) where T : BaseNPCAI
    {
        GameObject go = Child(npc, name, Vector3.zero).gameObject;
        go.SetActive(false);
        T ai = go.AddComponent<T>();
        ai.activateTrigger = new BaseNPCAI.ProxTriggerClass[0];
        ai.disableTrigger = new BaseNPCAI.ProxTriggerClass[0];
        return ai;
    }

    static Transform Marker(string name, Vector3 position, Transform parent = null)
    {
        Transform t = new GameObject(name).transform;
        t.SetParent(parent, false);
        t.position = position;
        return t;
    }

    static void BuildSpider(Vector3 from, Vector3 to)
    {
        GameObject path = new GameObject("SpiderPath");
        path.transform.SetParent(ZoneA, false);
        PatrolPath patrolPath = path.AddComponent<PatrolPath>();
        patrolPath.waypoints = new[] { Marker("Waypoint", from, path.transform), Marker("Waypoint", to, path.transform) };
        foreach (Transform w in patrolPath.waypoints) w.gameObject.AddComponent<Waypoint>();

        GameObject spider = new GameObject("Spider");
        spider.transform.SetParent(ZoneA, false);
        spider.transform.position = from;
        spider.AddComponent<Rigidbody>();
        BoxCollider body = spider.AddComponent<BoxCollider>();
        body.center = new Vector3(0f, 0.3f, 0f);
        body.size = new Vector3(1f, 0.6f, 1f);
        Child(spider, "SpiderModel", Vector3.zero).gameObject.AddComponent<Animator>();
        spider.AddComponent<EnemyAnim>();
        SpiderController controller = spider.AddComponent<SpiderController>();
        controller.maxMovementSpeed = 2f;
        controller.acceleration = 8f;
        controller.deceleration = 8f;
        Enemy enemy = spider.AddComponent<Enemy>();
        enemy.npcType = NPCType.Spider;
        enemy.startingState = Enemy.State.Patrol;
        enemy.patrolPath = patrolPath;
        enemy.minPauseTime = 0.5f;
        enemy.maxPauseTime = 1f;
        enemy._wallCheckMask = 1 << Layers.obstacles;
    }
}
