// Stands in for the junkyard part of the Junkyard levels' scene files, east of the start: a magnet
// crane on a trolley over a junk car, worked by a kid button (it lowers onto the car, the scene's
// event raises it, the car's grab sends the trolley over the crusher, a second press drops it);
// the crusher with its doors (closed, the car is gone), saws, engine, intake trigger and junk-cube
// spawner; a power relay whose counter takes the power lever and the mine cart arriving at the end
// of its track; and the mine-cart track of three pieces with two junctions (the middle one starts
// off), wired as the inspector would. CarPhysics plays the physics engine's part for the car's fall.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class LevelScene
{
    public static KidButton CraneButton;
    public static MagnetCraneMoverTriggeredObject Crane;
    public static MoverTriggeredObject Trolley;
    public static JunkyardCar Car;
    public static JunkyardCarCrusher Crusher;
    public static JunkyardPowerRelay Relay;
    public static KidLever PowerLever;
    public static MineCartTrack JunkTrack;
    public static PlayerSplineMover JunkCart;

    static partial void BuildJunkyard()
    {
        if (!SceneManager.GetActiveScene().name.StartsWith("Junkyard")) return;
        Transform group = new GameObject("Junkyard").transform;
        group.SetParent(ZoneA, false);

        // The junk car: a body that rides the magnet.
        GameObject car = new GameObject("JunkCar");
        car.layer = Layers.obstacles;
        car.transform.SetParent(group, false);
        car.transform.position = new Vector3(9.2f, 0f, -1.2f);
        BoxCollider body = car.AddComponent<BoxCollider>();
        body.center = new Vector3(0f, 0.4f, 0f);
        body.size = new Vector3(0.8f, 0.8f, 1.6f);
        car.AddComponent<Rigidbody>().isKinematic = true;
        Rider rider = car.AddComponent<Rider>();
        car.AddComponent<CarPhysics>();
        Car = car.AddComponent<JunkyardCar>();
        Car.carBody = Child(car, "CarBody", Vector3.zero);

        // The trolley at the top carries the crane; the crane's magnet points down (turned over).
        Trolley = new GameObject("CraneTrolley").AddComponent<MoverTriggeredObject>();
        Trolley.transform.SetParent(group, false);
        Trolley.transform.position = new Vector3(9.2f, 4f, -1.2f);
        Trolley.movementParameters = new MovementParameters { movementAxis = Axis.Z, movementSpace = Space.World, distanceLimit = -2.3f };
        Trolley.movementTime = 2f;
        Crane = new GameObject("MagnetCrane").AddComponent<MagnetCraneMoverTriggeredObject>();
        Crane.transform.SetParent(Trolley.transform, false);
        Crane.transform.localRotation = Quaternion.Euler(180f, 0f, 0f);
        Crane.movementParameters = new MovementParameters { movementAxis = Axis.Y, movementSpace = Space.Self, distanceLimit = 3.5f };
        Crane.spherecastMask = 1 << Layers.obstacles;
        Crane.spherecastRadius = 0.3f;
        Crane.spherecastMaxLength = 4f;
        Crane.keepTrackOfPotentialRiders = true;
        Crane.acceptsRiders = true;
        Crane.riderOnlySearchTop = false;
        Crane.riderLocalSearchCenter = new Vector3(0f, 0.3f, 0f);
        Crane.riderSearchRadius = 0.6f;
        Crane.magnetParticles = Child(Crane.gameObject, "MagnetParticles", Vector3.zero).gameObject.AddComponent<ParticleSystem>();
        Crane.magnetParticles.gameObject.SetActive(false);
        Crane.OnForwardComplete = new ObjectEvent();
        Crane.OnForwardComplete.AddListener(() => Crane.PlayReverse(0.5f));
        rider.OnGrabbed = new Rider.GrabEvent();
        rider.OnGrabbed.AddListener(() => Trolley.PlayForward(1.2f));
        rider.OnReleased = new Rider.GrabEvent();
        rider.OnReleased.AddListener(() => Trolley.PlayReverse(1f));

        GameObject button = new GameObject("CraneButton");
        button.transform.SetParent(group, false);
        button.transform.position = new Vector3(2.6f, 0.5f, -1f);
        CraneButton = button.AddComponent<KidButton>();
        CraneButton.interactionAnimation = KidInteractiveObject.Animations.UseLever;
        CraneButton.interactionLocation = Spot(button.transform, new Vector3(2f, 0f, -1f), Vector3.right);
        CraneButton.toggleOnEvents = new ObjectEvent();
        CraneButton.toggleOnEvents.AddListener(() => Crane.PlayForward());
        Crane.craneButtons = new[] { CraneButton };

        BuildCrusher(group, new Vector3(9.2f, 0f, -3.5f));
        BuildRelayAndTrack(group);
    }

    static void BuildCrusher(Transform group, Vector3 at)
    {
        GameObject go = new GameObject("CarCrusher");
        go.transform.SetParent(group, false);
        go.transform.position = at;
        PoolBossHelper spawner = go.AddComponent<PoolBossHelper>();
        spawner.itemName = "JunkCube";
        spawner.spawnPoint = Spot(go.transform, at + new Vector3(0f, 0.3f, -1.2f), Vector3.back);
        Crusher = go.AddComponent<JunkyardCarCrusher>();
        Crusher.engine = Child(go, "Engine", new Vector3(0f, 1.2f, -0.6f));
        Crusher.doors = new[] { CrusherPart("Door", go.transform, new Vector3(-0.7f, 0.5f, 0f), Axis.Y, 90f, false), CrusherPart("Door", go.transform, new Vector3(0.7f, 0.5f, 0f), Axis.Y, -90f, false) };
        Crusher.saws = new RotatorTriggeredObject[3];
        for (int i = 0; i < 3; i++) Crusher.saws[i] = CrusherPart("Saw", go.transform, new Vector3(-0.4f + 0.4f * i, 0.3f, 0f), Axis.X, 720f, true);

        // The intake: a car falling in starts the grind and the crush.
        GameObject intake = Child(go, "Intake", new Vector3(0f, 0.5f, 0f)).gameObject;
        BoxCollider box = intake.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(1.2f, 1f, 1.2f);
        TriggerVolume trigger = intake.AddComponent<TriggerVolume>();
        trigger.OnEnter = new ObjectEvent();
        trigger.OnEnter.AddListener(Crusher.SpawnVFX);
        trigger.OnEnter.AddListener(Crusher.CrushCar);
        Crusher.vfxTrigger = trigger;
        // Closed doors: the car inside is crushed, gone from the yard.
        Crusher.doors[0].OnForwardComplete = new ObjectEvent();
        Crusher.doors[0].OnForwardComplete.AddListener(() => Car.gameObject.SetActive(false));
    }

    static RotatorTriggeredObject CrusherPart(string name, Transform crusher, Vector3 local, Axis axis, float amount, bool additive)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(crusher, false);
        go.transform.localPosition = local;
        RotatorTriggeredObject part = go.AddComponent<RotatorTriggeredObject>();
        part.rotationParameters = new RotationParameters { rotationAxis = axis, rotationSpace = Space.World, maxRotationAmount = amount };
        part.additiveRotation = additive;
        part.movementTime = 1f;
        return part;
    }

    static void BuildRelayAndTrack(Transform group)
    {
        // The relay's counter: power from the lever, the motor from the cart; full, the pistons pump.
        GameObject go = new GameObject("PowerRelay");
        go.transform.SetParent(group, false);
        go.transform.position = new Vector3(9.6f, 0.5f, 0.2f);
        MultiInputTrigger charges = go.AddComponent<MultiInputTrigger>();
        charges.chargesNeeded = 2;
        Relay = go.AddComponent<JunkyardPowerRelay>();
        Relay.pistons = new Transform[4];
        for (int i = 0; i < 4; i++) Relay.pistons[i] = Child(go, "Piston" + i, new Vector3(-0.3f + 0.2f * i, i < 2 ? 0f : 0.6f, 0f));
        Relay.sparkVFX = new[] { Child(go, "Sparks", new Vector3(0f, 0.8f, 0f)).gameObject.AddComponent<ParticleSystem>() };
        Relay.sparkVFX[0].gameObject.SetActive(false);
        IndicatorLight lamp = Lamp("RelayLamp", new Vector3(9.6f, 1.5f, 0.2f), group);
        charges.progressEvents = new[] { Progress(1, lamp.TurnOn, null), Progress(0, null, lamp.TurnOff) };
        charges.OnComplete = new MultiInputTrigger.TriggerEvent();
        charges.OnComplete.AddListener(Relay.MovePistons);
        PowerLever = Lever("PowerLever", new Vector3(0.9f, 0f, -1.8f), group);
        PowerLever.toggleOnEvents.AddListener(() => Relay.SetReceivingPower(true));
        PowerLever.toggleOffEvents.AddListener(() => Relay.SetReceivingPower(false));

        // Track 0 runs east; track 1 branches off its middle (junction 0, off), track 2 goes on from its end
        // (junction 1, on) toward the relay.
        JunkTrack = new GameObject("JunkTrack").AddComponent<MineCartTrack>();
        JunkTrack.transform.SetParent(group, false);
        TrackDef t0 = GrabTrack("JunkTrack0", JunkTrack.transform, new Vector3(5.5f, 0f, 2.5f), new Vector3(9.5f, 0f, 2.5f), 0);
        TrackDef t1 = GrabTrack("JunkTrack1", JunkTrack.transform, new Vector3(7.5f, 0f, 2.5f), new Vector3(8.8f, 0f, 3.7f), 1);
        TrackDef t2 = GrabTrack("JunkTrack2", JunkTrack.transform, new Vector3(9.5f, 0f, 2.5f), new Vector3(9.5f, 0f, 0.7f), 2);
        JunkTrack.trackPieces = new[] { t0, t1, t2 };
        JunkTrack.manualJunctions = new[]
        {
            new Junction(new ConnectionPoint(t0, 0.5f), new ConnectionPoint(t1, 0f), false),
            new Junction(new ConnectionPoint(t0, 1f), new ConnectionPoint(t2, 0f), true)
        };
        GameObject cartGo = GrabBody("JunkCart", group, Vector3.zero, new Vector3(0.8f, 0.5f, 0.8f));
        cartGo.GetComponent<BoxCollider>().center = new Vector3(0f, 0.25f, 0f);
        SplineFollow follow = cartGo.AddComponent<SplineFollow>();
        follow.Targets = new List<MegaPathTarget> { new MegaPathTarget { shape = t0.track }, new MegaPathTarget { shape = t1.track }, new MegaPathTarget { shape = t2.track } };
        JunkCart = cartGo.AddComponent<PlayerSplineMover>();
        JunkCart.MineCartTrack = JunkTrack;
        JunkCart.startingAlpha = 0.1f;
        JunkCart.isMinecart = true;
        JunkCart.grabSounds = JunkCart.movementSounds = JunkCart.substanceType = ObjectMovementFX.SubstanceType.Minecart;
        JunkCart.dangerZones = new List<DangerZone>();
        // Settled at the end of track 2 (released within 0.5 of it), the cart's motor connects the relay.
        JunkCart.lockableLocations = new[] { new PlayerSplineMover.LockableLocation { trackIndex = 2, lockPosition = t2.track.GetCurveLength(0), minLockDistance = -0.5f, maxLockDistance = 0f } };
        JunkCart.lockableLocations[0].OnPositionSettled += () => Relay.SetConnected(true);
        GrabHandle(cartGo, PlayerInteractiveObject.Type.Mover, HandleSkin.Brown, new Vector3(0f, 0.55f, 0f));
    }
}

/// <summary>
/// Plays the physics engine's part for a body let go in the air: it wakes falling (a released
/// rider), falls under gravity while not kinematic, and comes to rest on the ground.
/// </summary>
public class CarPhysics : MonoBehaviour
{
    Rigidbody _body;

    void Awake()
    {
        _body = GetComponent<Rigidbody>();
        GetComponent<Rider>().OnRiderReleased += () => _body.velocity = Physics.gravity * Time.fixedDeltaTime;
    }

    void FixedUpdate()
    {
        if (_body.isKinematic) return;
        _body.velocity += Physics.gravity * Time.fixedDeltaTime;
        Vector3 step = _body.velocity * Time.fixedDeltaTime;
        if (transform.position.y + step.y <= 0f)
        {
            transform.position = new Vector3(transform.position.x, 0f, transform.position.z);
            _body.velocity = Vector3.zero;
        }
        else transform.position += step;
    }
}
