// Stands in for the grab-object part of a level scene file: the handle manager and hover guides, a
// sliding stone slab (PlayerMover with a goal, a rider crate, a connected bridge and a lock zone for
// the kid), a crank (PlayerRotator with a goal and a connected gear) that unlocks a locked gate, a
// mine cart on a two-piece track with a junction, a barrel dragged on the ground, and a nudge
// spot, wired as the inspector would.
using System.Collections.Generic;
using UnityEngine;

public static partial class LevelScene
{
    public static PlayerMover Slab, Gate;
    public static PlayerRotator Crank;
    public static PlayerSplineMover Cart;
    public static PlayerGroundMover Barrel;
    public static Nudge NudgeSpot;

    static partial void BuildGrabObjects()
    {
        // The handle atlas prefab's material (art placeholder); the manager shares it with every handle.
        EnvironmentType env = Object.FindObjectOfType<LevelDefinitions>().environmentType;
        string atlas = env == EnvironmentType.Forest ? InteractiveObjectManager.forHandleRotatorStone
            : env == EnvironmentType.Junkyard ? InteractiveObjectManager.junHandleMoverBrown : InteractiveObjectManager.cavHandleMoverWood;
        MeshRenderer atlasRenderer = ((GameObject)Resources.Load(atlas, typeof(GameObject))).GetComponent<MeshRenderer>();
        if (atlasRenderer.sharedMaterial == null) atlasRenderer.sharedMaterial = new Material((Shader)null) { name = "handle-atls" };
        HandleSkin skin = env == EnvironmentType.Junkyard ? HandleSkin.Brown : HandleSkin.Wood;

        // Created first: its Awake loads the meshes that the handles read in theirs.
        new GameObject("InteractiveObjectManager").AddComponent<InteractiveObjectManager>();
        new GameObject("MoverHoverGuide").AddComponent<ParticleSystem>().gameObject.AddComponent<MoverHoverGuide>();
        new GameObject("RotatorHoverGuide").AddComponent<ParticleSystem>().gameObject.AddComponent<RotatorHoverGuide>();

        // The slab slides 2 along +x toward the kid's path; the crate on it rides along.
        Transform slabGroup = GrabGroup("SlabGroup", new Vector3(-3f, 0f, -2f));
        GameObject slabGo = GrabBody("StoneSlab", slabGroup, new Vector3(0f, 0.25f, 0f), new Vector3(1.5f, 0.5f, 1.5f));
        Slab = slabGo.AddComponent<PlayerMover>();
        Slab.movementParameters = new MovementParameters { movementAxis = Axis.X, movementSpace = Space.Self, distanceLimit = 2f };
        Slab.lockablePositionsCount = 0;
        Slab.completable = true;
        Slab.grabSounds = Slab.movementSounds = Slab.substanceType = ObjectMovementFX.SubstanceType.Stone;
        Slab.acceptsRiders = true;
        Slab.riderLocalSearchCenter = new Vector3(0f, 0.25f, 0f);
        Slab.positionSettledEvents = new PlayerMover.PositionSettledDef[0];
        Slab.dangerZones = new List<DangerZone>();
        slabGo.AddComponent<MovementAmountGoal>();
        GrabHandle(slabGo, PlayerInteractiveObject.Type.Mover, skin, new Vector3(0f, 0.3f, -0.6f));
        GameObject crate = GrabBody("Crate", null, new Vector3(-3f, 0.75f, -2f), new Vector3(0.5f, 0.5f, 0.5f));
        crate.AddComponent<Rider>();

        // A plank that rises out of the ground as the slab moves.
        GameObject bridge = new GameObject("Bridge");
        bridge.transform.SetParent(GrabGroup("BridgeGroup", new Vector3(-1f, 0f, 1f)), false);
        bridge.transform.localPosition = new Vector3(0f, -0.5f, 0f);
        bridge.AddComponent<BoxCollider>().size = new Vector3(1f, 0.1f, 2f);
        MoverConnectedObject bridgeMove = bridge.AddComponent<MoverConnectedObject>();
        bridgeMove.goals = new[] { new ConnectedObject.GoalDef { goal = slabGo.GetComponent<Goal>() } };
        bridgeMove.movementSpace = Space.World;
        bridgeMove.movementAxis = Axis.Y;
        bridgeMove.movementAmount = 0.5f;

        // While the kid stands in the slab's path, the slab cannot be grabbed.
        GameObject zone = new GameObject("SlabLockZone");
        zone.transform.position = new Vector3(-1f, 0.5f, -2f);
        zone.AddComponent<BoxCollider>().isTrigger = true;
        zone.GetComponent<BoxCollider>().size = new Vector3(1.5f, 1f, 1.5f);
        zone.AddComponent<InteractionLockTrigger>().targetObject = Slab;

        // The crank turns 90 about y; settled at 90 it unlocks the gate and has turned the gear.
        Transform crankGroup = GrabGroup("CrankGroup", new Vector3(3f, 0f, -2f));
        GameObject crankGo = GrabBody("Crank", crankGroup, new Vector3(0f, 0.5f, 0f), new Vector3(0.6f, 1f, 0.6f));
        Crank = crankGo.AddComponent<PlayerRotator>();
        Crank.rotationParameters = new RotationParameters { rotationAxis = Axis.Y, rotationSpace = Space.World, minRotationAmount = 0f, maxRotationAmount = 90f };
        Crank.lockableOrientationsCount = 2;
        Crank.lerpSpeed = 3f;
        Crank.completable = true;
        Crank.grabSounds = Crank.movementSounds = Crank.substanceType = ObjectMovementFX.SubstanceType.Wood;
        Crank.OnOrientationSettled = new PlayerRotator.InteractionEvent[2];
        Crank.dangerZones = new List<DangerZone>();
        crankGo.AddComponent<RotationAmountGoal>();
        GrabHandle(crankGo, PlayerInteractiveObject.Type.Rotator, skin, new Vector3(0f, 0.55f, -0.7f));

        GameObject gear = new GameObject("Gear");
        gear.transform.SetParent(crankGroup, false);
        gear.transform.localPosition = new Vector3(1.5f, 1f, 0f);
        RotatorConnectedObject gearTurn = gear.AddComponent<RotatorConnectedObject>();
        gearTurn.goals = new[] { new ConnectedObject.GoalDef { goal = crankGo.GetComponent<Goal>() } };
        gearTurn.rotationSpace = Space.World;
        gearTurn.rotationAxis = Axis.Z;
        gearTurn.rotateByAngles = 180f;

        // The gate lifts 1.5; it starts locked and the crank at 90 unlocks it.
        Transform gateGroup = GrabGroup("GateGroup", new Vector3(4f, 0f, 1f));
        GameObject gateGo = GrabBody("Gate", gateGroup, new Vector3(0f, 0.75f, 0f), new Vector3(2f, 1.5f, 0.2f));
        Gate = gateGo.AddComponent<PlayerMover>();
        Gate.movementParameters = new MovementParameters { movementAxis = Axis.Y, movementSpace = Space.Self, distanceLimit = 1.5f, interactionPlane = InteractionPlane.Vertical };
        Gate.grabSounds = Gate.movementSounds = Gate.substanceType = ObjectMovementFX.SubstanceType.Wood;
        Gate.positionSettledEvents = new PlayerMover.PositionSettledDef[0];
        Gate.dangerZones = new List<DangerZone>();
        GrabHandle(gateGo, PlayerInteractiveObject.Type.Mover, skin, new Vector3(0f, 0f, -0.15f));
        Lock gateLock = new GameObject("GateLock").AddComponent<Lock>();
        gateLock.objectsToLock = new InteractiveObject[] { Gate };
        Crank.OnOrientationSettled[1] = gateLock.UnlockObjects;

        // The cart runs on track 0 along x, then at the junction onto track 1 toward the player's right.
        MineCartTrack track = new GameObject("MineCartTrack").AddComponent<MineCartTrack>();
        TrackDef track0 = GrabTrack("Track0", track.transform, new Vector3(-4f, 0f, -4.5f), new Vector3(0f, 0f, -4.5f), 0);
        TrackDef track1 = GrabTrack("Track1", track.transform, new Vector3(0f, 0f, -4.5f), new Vector3(2f, 0f, -2.5f), 1);
        track.trackPieces = new[] { track0, track1 };
        track.manualJunctions = new[] { new Junction(new ConnectionPoint(track0, 1f), new ConnectionPoint(track1, 0f), true) };
        GameObject cartGo = GrabBody("MineCart", null, Vector3.zero, new Vector3(0.8f, 0.5f, 0.8f));
        cartGo.GetComponent<BoxCollider>().center = new Vector3(0f, 0.25f, 0f);
        SplineFollow follow = cartGo.AddComponent<SplineFollow>();
        follow.Targets = new List<MegaPathTarget> { new MegaPathTarget { shape = track0.track }, new MegaPathTarget { shape = track1.track } };
        Cart = cartGo.AddComponent<PlayerSplineMover>();
        Cart.MineCartTrack = track;
        Cart.startingAlpha = 0.25f;
        Cart.isMinecart = true;
        Cart.grabSounds = Cart.movementSounds = Cart.substanceType = ObjectMovementFX.SubstanceType.Minecart;
        Cart.dangerZones = new List<DangerZone>();
        // Settles at the far end of track 1 when released within 0.5 of it.
        float end1 = track1.track.GetCurveLength(0);
        Cart.lockableLocations = new[] { new PlayerSplineMover.LockableLocation { trackIndex = 1, lockPosition = end1, minLockDistance = -0.5f, maxLockDistance = 0f } };
        GrabHandle(cartGo, PlayerInteractiveObject.Type.Mover, skin, new Vector3(0f, 0.55f, 0f));

        // A barrel dragged about on the ground.
        GameObject barrelGo = GrabBody("Barrel", null, new Vector3(-2f, 0.4f, -5.5f), new Vector3(0.6f, 0.8f, 0.6f));
        Barrel = barrelGo.AddComponent<PlayerGroundMover>();
        Barrel.objectWeight = PlayerGroundMover.Weight.Medium;
        Barrel.dangerZones = new List<DangerZone>();
        GrabHandle(barrelGo, PlayerInteractiveObject.Type.Mover, skin, new Vector3(0f, 0.45f, 0f));

        // A nudge spot: pulling its handle up nudges the kid.
        GameObject nudgeGo = GrabBody("NudgeSpot", null, new Vector3(-5f, 0.3f, 2f), new Vector3(0.6f, 0.6f, 0.6f));
        NudgeSpot = nudgeGo.AddComponent<Nudge>();
        NudgeSpot.dangerZones = new List<DangerZone>();
        GrabHandle(nudgeGo, PlayerInteractiveObject.Type.Kid, skin, new Vector3(0f, 0.35f, 0f));
    }

    static Transform GrabGroup(string name, Vector3 position)
    {
        Transform t = new GameObject(name).transform;
        t.SetParent(ZoneA, false);
        t.position = position;
        return t;
    }

    /// <summary>A grabbable body on the obstacles layer: a box collider with a kinematic rigidbody, which the reticle's hover reports.</summary>
    static GameObject GrabBody(string name, Transform parent, Vector3 localPosition, Vector3 size)
    {
        GameObject go = new GameObject(name);
        go.layer = Layers.obstacles;
        go.transform.SetParent(parent != null ? parent : ZoneA, false);
        go.transform.localPosition = localPosition;
        go.AddComponent<BoxCollider>().size = size;
        go.AddComponent<Rigidbody>().isKinematic = true;
        return go;
    }

    static Handle GrabHandle(GameObject owner, PlayerInteractiveObject.Type type, HandleSkin skin, Vector3 localPosition)
    {
        GameObject h = new GameObject("Handle");
        h.layer = owner.layer;
        h.transform.SetParent(owner.transform, false);
        h.transform.localPosition = localPosition;
        h.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.1f, 0.3f);
        Handle handle = h.AddComponent<Handle>();
        handle.handleType = type;
        handle.handleSkin = skin;
        return handle;
    }

    static TrackDef GrabTrack(string name, Transform parent, Vector3 from, Vector3 to, int index)
    {
        GameObject t = new GameObject(name);
        t.transform.SetParent(parent, false);
        MegaShapeLine line = t.AddComponent<MegaShapeLine>();
        Vector3 third = (to - from) / 3f;
        MegaSpline spline = new MegaSpline();
        spline.knots.Add(new MegaKnot { p = from, invec = from - third, outvec = from + third });
        spline.knots.Add(new MegaKnot { p = to, invec = to - third, outvec = to + third });
        line.splines.Add(spline);
        TrackDef def = t.AddComponent<TrackDef>();
        def.track = line;
        def.index = index;
        def.connectionPoints = new List<ConnectionPoint>();
        return def;
    }
}
