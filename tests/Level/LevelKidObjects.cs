// Stands in for the kid-objects part of a level's scene file, west of the start (x -5..-10, the
// kid's spots out of the spider's reach): a
// lever that opens a door, a lever that works a clamp holding a crate, a crank wheel and a pair of
// completable plates that charge a counter (two lamps and a charge-count condition; full, it tints
// two pillars and sends a platform along its spline; the clamp grabs only then), and a toggle
// plate that turns a bridge, wired as the inspector would. Also plays the animators' part for the
// lever clips (KidLeverClipEvents, LeverClipEvents).
using System.Collections.Generic;
using UnityEngine;

public static partial class LevelScene
{
    public static KidLever DoorLever, ClampLever;
    public static MoverTriggeredObject Door;
    public static ClampTriggeredObject Clamp;
    public static KidRotator Wheel;
    public static KidPressurePlate TogglePlate, PlateA, PlateB;
    public static RotatorTriggeredObject Bridge;
    public static MultiInputTrigger Counter;
    public static IndicatorLight[] Lamps;
    public static ColorTriggeredObject[] Pillars;
    public static SplineTriggeredObject Platform;

    static partial void BuildKidObjects()
    {
        Transform group = new GameObject("KidPuzzles").transform;
        group.SetParent(ZoneA, false);
        new GameObject("KidLeverClipEvents").AddComponent<KidLeverClipEvents>();

        // The door slides up 2 while the lever is on.
        Door = new GameObject("Door").AddComponent<MoverTriggeredObject>();
        Door.transform.SetParent(group, false);
        Door.transform.position = new Vector3(-9f, 1f, 3f);
        Door.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 2f, 2f);
        Door.movementParameters = new MovementParameters { movementAxis = Axis.Y, movementSpace = Space.World, distanceLimit = 2f };
        Door.movementSounds = ObjectMovementFX.SubstanceType.Stone;
        DoorLever = Lever("DoorLever", new Vector3(-6f, 0f, 0.5f), group);
        DoorLever.toggleOnEvents.AddListener(() => Door.PlayForward());
        DoorLever.toggleOffEvents.AddListener(() => Door.PlayReverse());

        // The counter on the west wall: a lamp per charge, full at two.
        Counter = new GameObject("Counter").AddComponent<MultiInputTrigger>();
        Counter.transform.SetParent(group, false);
        Counter.transform.position = new Vector3(-9.8f, 1.5f, 2f);
        Counter.chargesNeeded = 2;
        Counter.gameObject.AddComponent<MultiInputTriggerHasChargeCountCondition>().targetChargeCount = 2;
        Lamps = new[] { Lamp("Lamp0", new Vector3(-9.8f, 1.5f, 1.7f), group), Lamp("Lamp1", new Vector3(-9.8f, 1.5f, 2.3f), group) };
        Counter.progressEvents = new[] { Progress(1, Lamps[0].TurnOn, null), Progress(0, null, Lamps[0].TurnOff) };
        Counter.OnComplete = new MultiInputTrigger.TriggerEvent();
        Counter.OnComplete.AddListener(Lamps[1].TurnOn);

        // The clamp's two arms close on the crate between them; its lever is locked while it moves.
        Clamp = new GameObject("Clamp").AddComponent<ClampTriggeredObject>();
        Clamp.transform.SetParent(group, false);
        Clamp.transform.position = new Vector3(-9f, 0f, 1.5f);
        Clamp.clampArms = new TriggeredObject[] { ClampArm(Clamp.transform, 1f), ClampArm(Clamp.transform, -1f) };
        Clamp.acceptsRiders = true;
        Clamp.riderOnlySearchTop = false;
        Clamp.riderLocalSearchCenter = new Vector3(0f, 0.25f, 0f);
        Clamp.riderSearchRadius = 0.4f;
        Clamp.conditionForGrabbingRiders = Counter.GetComponent<Condition>();
        GameObject crate = new GameObject("ClampCrate");
        crate.transform.SetParent(group, false);
        crate.transform.position = new Vector3(-9f, 0.25f, 1.5f);
        crate.AddComponent<BoxCollider>().size = Vector3.one * 0.5f;
        crate.AddComponent<Rigidbody>().isKinematic = true;
        crate.AddComponent<Rider>();
        ClampLever = Lever("ClampLever", new Vector3(-6f, 0f, -0.7f), group);
        ClampLever.toggleOnEvents.AddListener(() => Clamp.Clamp(0f));
        ClampLever.toggleOffEvents.AddListener(() => Clamp.Clamp(0f));
        Clamp.triggers = new KidInteractiveObject[] { ClampLever };

        // The crank wheel: the kid turns it a full turn about x; done, it charges the counter.
        GameObject wheel = new GameObject("CrankWheel");
        wheel.transform.SetParent(group, false);
        wheel.transform.position = new Vector3(-8f, 0.6f, 0.5f);
        wheel.AddComponent<RotationAmountGoal>().targetAmounts = new[] { 360f };
        Wheel = wheel.AddComponent<KidRotator>();
        Wheel.rotationParameters = new RotationParameters { rotationAxis = Axis.X, rotationSpace = Space.World, maxRotationAmount = 360f };
        Wheel.interactionAnimation = KidInteractiveObject.Animations.CrankVertical;
        Wheel.interactionLocation = Spot(wheel.transform, new Vector3(-7.4f, 0f, 0.5f), Vector3.left);
        Wheel.completable = true;
        Wheel.OnInteractionComplete += Counter.AddCharge;

        // The toggle plate turns the bridge a quarter turn while the kid stands on it.
        Bridge = new GameObject("Bridge").AddComponent<RotatorTriggeredObject>();
        Bridge.transform.SetParent(group, false);
        Bridge.transform.position = new Vector3(-8f, 0.1f, -3f);
        Bridge.gameObject.AddComponent<BoxCollider>().size = new Vector3(2f, 0.1f, 0.6f);
        Bridge.rotationParameters = new RotationParameters { rotationAxis = Axis.Y, rotationSpace = Space.World, maxRotationAmount = 90f };
        Bridge.movementTime = 2f;
        TogglePlate = Plate("TogglePlate", new Vector3(-8f, 0.1f, -0.7f), group, false);
        TogglePlate.toggleOnEvents.AddListener(() => Bridge.PlayForward());
        TogglePlate.toggleOffEvents.AddListener(() => Bridge.PlayReverse());

        // The plate pair: completes when both are pressed, which charges the counter once.
        PlateA = Plate("PlateA", new Vector3(-9.3f, 0.1f, -0.7f), group, true);
        PlateB = Plate("PlateB", new Vector3(-9.3f, 0.1f, 0.5f), group, true);
        PlateA.completionBuddies = new InteractiveObject[] { PlateB };
        PlateB.completionBuddies = new InteractiveObject[] { PlateA };
        PlateA.OnInteractionComplete += Counter.AddCharge;

        // The full counter tints the pillars and sends the platform along its path.
        Pillars = new[] { Pillar("Pillar0", new Vector3(-9.5f, 0.5f, -2f), group), Pillar("Pillar1", new Vector3(-9.5f, 0.5f, -3f), group) };
        ColorTriggeredObjectGroup colours = new GameObject("PillarColours").AddComponent<ColorTriggeredObjectGroup>();
        colours.transform.SetParent(group, false);
        colours.color = new Color(0.2f, 0.9f, 0.3f, 1f);
        colours.coloredObjects = Pillars;
        Platform = PlatformOnPath(group, new Vector3(-8f, 0.1f, -4f), new Vector3(-5.5f, 0.1f, -5.5f));
        foreach (ColorTriggeredObject pillar in Pillars) Counter.OnComplete.AddListener(() => pillar.PlayForward());
        Counter.OnComplete.AddListener(() => Platform.PlayForward());
    }

    /// <summary>A toggle lever: its arm's legacy clips (pull, two variants; push; idle), the kid's spot east of it.</summary>
    public static KidLever Lever(string name, Vector3 position, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.position = position;
        GameObject arm = Child(go, "LeverArm", new Vector3(0f, 0.5f, 0f)).gameObject;
        Animation animation = arm.AddComponent<Animation>();
        animation.clip = Clip("LeverPull", 0.6f);
        animation.AddClip(animation.clip, "LeverPull");
        animation.AddClip(Clip("LeverPush", 0.6f), "LeverPush");
        animation.AddClip(Clip("LeverIdle", 1f), "LeverIdle");
        arm.AddComponent<LeverAnimation>();
        arm.AddComponent<LeverClipEvents>().activateClips = new[] { "LeverPull", "LeverPush" };
        KidLever lever = go.AddComponent<KidLever>();
        lever.leverAnimation = arm.GetComponent<LeverAnimation>();
        lever.forwardAnimation = new[] { "LeverPull", "LeverPull" };
        lever.reverseAnimation = new[] { "LeverPush" };
        lever.idleAnimation = "LeverIdle";
        lever.interactionAnimation = KidInteractiveObject.Animations.UseLever;
        lever.reverseInteractionAnimation = KidInteractiveObject.Animations.UseLeverReverse;
        lever.interactionLocation = Spot(go.transform, position + new Vector3(0.6f, 0f, 0f), Vector3.left);
        lever.toggleOnEvents = new ObjectEvent();
        lever.toggleOffEvents = new ObjectEvent();
        return lever;
    }

    static AnimationClip Clip(string name, float length)
    {
        AnimationClip clip = new AnimationClip { name = name, legacy = true };
        clip.SetCurve("", typeof(Transform), "localEulerAngles.x", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(length, 60f)));
        return clip;
    }

    /// <summary>Where the kid stands to use an object: at position, facing that way.</summary>
    static Transform Spot(Transform owner, Vector3 position, Vector3 facing)
    {
        Transform spot = new GameObject(owner.name + "Spot").transform;
        spot.SetParent(owner, true);
        spot.position = position;
        spot.rotation = Quaternion.LookRotation(facing);
        return spot;
    }

    /// <summary>A floor plate the kid stands on: its top 0.15 above the ground, on the ground layer.</summary>
    static KidPressurePlate Plate(string name, Vector3 position, Transform parent, bool completable)
    {
        GameObject go = new GameObject(name);
        go.layer = Layers.ground;
        go.transform.SetParent(parent, false);
        go.transform.position = position;
        go.AddComponent<BoxCollider>().size = new Vector3(1f, 0.1f, 1f);
        KidPressurePlate plate = go.AddComponent<KidPressurePlate>();
        plate.completable = completable;
        plate.showInteractionIcon = false;
        plate.toggleOnEvents = new ObjectEvent();
        plate.toggleOffEvents = new ObjectEvent();
        return plate;
    }

    static TriggeredObject ClampArm(Transform clamp, float side)
    {
        GameObject go = new GameObject("ClampArm");
        go.transform.SetParent(clamp, false);
        go.transform.localPosition = new Vector3(0.6f * side, 0.4f, 0f);
        MoverTriggeredObject arm = go.AddComponent<MoverTriggeredObject>();
        arm.movementParameters = new MovementParameters { movementAxis = Axis.X, movementSpace = Space.World, distanceLimit = -0.3f * side };
        arm.movementTime = 0.5f;
        return arm;
    }

    static IndicatorLight Lamp(string name, Vector3 position, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.position = position;
        go.AddComponent<MeshFilter>();
        go.AddComponent<Light>();
        IndicatorLight lamp = go.AddComponent<IndicatorLight>();
        lamp.onMesh = new Mesh { name = "LampOn" };
        lamp.offMesh = new Mesh { name = "LampOff" };
        lamp.onColor = Color.green;
        lamp.offColor = Color.black;
        return lamp;
    }

    static MultiInputTrigger.Progress Progress(int count, UnityEngine.Events.UnityAction added, UnityEngine.Events.UnityAction removed)
    {
        MultiInputTrigger.Progress p = new MultiInputTrigger.Progress { chargeCount = count };
        p.chargeAdded.OnProgress = new MultiInputTrigger.TriggerEvent();
        p.chargeRemoved.OnProgress = new MultiInputTrigger.TriggerEvent();
        if (added != null) p.chargeAdded.OnProgress.AddListener(added);
        if (removed != null) p.chargeRemoved.OnProgress.AddListener(removed);
        return p;
    }

    static ColorTriggeredObject Pillar(string name, Vector3 position, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.position = position;
        go.AddComponent<BoxCollider>().size = new Vector3(0.4f, 1f, 0.4f);
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "PillarStone", color = Color.gray };
        return go.AddComponent<ColorTriggeredObject>();
    }

    static SplineTriggeredObject PlatformOnPath(Transform parent, Vector3 from, Vector3 to)
    {
        GameObject path = new GameObject("PlatformPath");
        path.transform.SetParent(parent, false);
        MegaShapeLine line = path.AddComponent<MegaShapeLine>();
        Vector3 third = (to - from) / 3f;
        MegaSpline spline = new MegaSpline();
        spline.knots.Add(new MegaKnot { p = from, invec = from - third, outvec = from + third });
        spline.knots.Add(new MegaKnot { p = to, invec = to - third, outvec = to + third });
        line.splines.Add(spline);

        GameObject go = new GameObject("Platform");
        go.transform.SetParent(parent, false);
        go.transform.position = from;
        go.AddComponent<BoxCollider>().size = new Vector3(1f, 0.2f, 1f);
        SplineFollow follow = go.AddComponent<SplineFollow>();
        follow.Targets = new List<MegaPathTarget> { new MegaPathTarget { shape = line } };
        follow.enabled = false;
        SplineTriggeredObject platform = go.AddComponent<SplineTriggeredObject>();
        platform.spline = line;
        platform.useSpeed = false;
        platform.movementTime = 2f;
        return platform;
    }
}

/// <summary>
/// Plays the kid animator's part for the lever and wheel clips: the clip's
/// ResumeInteractiveObjectAnimation event, ResumeTime after the interaction trigger.
/// </summary>
public class KidLeverClipEvents : MonoBehaviour
{
    public const float ResumeTime = 0.5f;
    float _resumeAt = -1f;

    void Update()
    {
        Animator animator = Kid.instance.Anim != null ? Kid.instance.Anim.GetAnimator() : null;
        if (animator != null && animator.GetBool(KidAnimHashIDs.interactionTrigger))
        {
            animator.ResetTrigger(KidAnimHashIDs.interactionTrigger);
            switch ((KidInteractiveObject.Animations)animator.GetInteger(KidAnimHashIDs.interactionIndexInt))
            {
                case KidInteractiveObject.Animations.UseLever:
                case KidInteractiveObject.Animations.UseLeverReverse:
                case KidInteractiveObject.Animations.UseWheel:
                case KidInteractiveObject.Animations.UseWheelReverse:
                    _resumeAt = Time.time + ResumeTime;
                    break;
            }
        }
        if (_resumeAt >= 0f && Time.time >= _resumeAt)
        {
            _resumeAt = -1f;
            Kid.instance.Anim.ResumeInteractiveObjectAnimation();
        }
    }
}

/// <summary>
/// Plays the lever animation's part: a clip carrying the Activate event that has played to its
/// end fires it, as Unity's legacy animation would.
/// </summary>
public class LeverClipEvents : MonoBehaviour
{
    public string[] activateClips;
    AnimationState _playing;

    void Update()
    {
        foreach (AnimationState state in GetComponent<Animation>())
            if (state.enabled && System.Array.IndexOf(activateClips, state.name) >= 0) _playing = state;
        if (_playing != null && !_playing.enabled)
        {
            bool ended = _playing.time >= _playing.length * 0.99f;
            _playing = null;
            if (ended) GetComponent<LeverAnimation>().Activate();
        }
    }
}
