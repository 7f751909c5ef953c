/*
 * Maps each SubstanceType to a SubstanceFXGroup holding MasterAudio sound-group names plus volume
 * and cutoff ranges. It also wraps the 3D play calls for an object that is grabbed, moved,
 * released or bounced. The groups live in static fields that InitializeFXSubstances fills, and
 * GetSoundGroup fills them lazily when first used. Every Play helper looks its names up through
 * GetSoundGroup. The loop's PlaySoundResult is the input that SetLowPassFilter expects.
 * GetBounceSequence builds a separate vertical wobble tween that depends on no group.
 */
using UnityEngine;
using DG.Tweening;
using DarkTonic.MasterAudio;

/// <summary>
/// Static lookup from a substance type to its grab, release, loop and bounce sound names plus the
/// volume and low-pass ranges used while moving. GetSoundGroup runs InitializeFXSubstances on first
/// use.
/// </summary>
public static class ObjectMovementFX
{

    /// <summary>
    /// None is a silent substance: each Play helper returns early for it. GetSoundGroup has no case
    /// for None and logs an error if asked.
    /// </summary>
    public enum SubstanceType
    {
        None,
        Wood,
        TreeTrunk,
        Stone,
        Metal,
        MetalScrape,
        MetalSpin,
        MetalDoor,
        Elevator,
        CraneVertical,
        CraneLateral,
        Minecart,
        Water,
        WaterLog,
        PistonVertical,
        CraneJunkyardRotate,
        Car,
        CarPlatform,
        RotatingTruck,
        SlidingJunkBridge,
        PowerRelay,
        ChainLinkFence
    }

    /// <summary>
    /// These stay null until InitializeFXSubstances runs. GetSoundGroup treats a null woodGroup as
    /// meaning nothing has been built yet.
    /// </summary>
    static SubstanceFXGroup woodGroup, stoneGroup, treeTrunkGroup, waterGroup, metalScrapeGroup, minecartGroup, 
			metalSlideGroup, metalSpinGroup, metalDoorGroup, elevatorGroup, craneVerticalGroup, craneLateralGroup, 
			waterLogGroup, pistonVerticalGroup, craneRotateGroup, carDragGroup, carPlatformGroup, truckRotatorGroup, 
			slidingJunkBridgeGroup, powerRelayGroup, chainLinkFenceGroup;

    /// <summary>
    /// Each call creates fresh instances for all twenty-one groups, so code still holding an
    /// earlier group keeps the old object. Every group has a maximum volume of 1 and a maximum
    /// cutoff of 24000 Hz. Minimum cutoffs range from 2000 to 9000 Hz. Wood, stone and tree trunk
    /// leave bounceSound unset. The other groups that set it all use the same water bounce name.
    /// </summary>
    public static void InitializeFXSubstances()
    {
        // Volume ranges 0 to 1 and cutoff ranges 8000 to 24000 Hz.
        woodGroup = new SubstanceFXGroup();
        woodGroup.grabSound = "mvr_wood_start";
        woodGroup.releaseSound = "mvr_wood_stop";
        woodGroup.movementLoop = "mvr_wood_loop";
        woodGroup.minMovementVolume = 0;
        woodGroup.maxMovementVolume = 1f;
        woodGroup.maxMovementHertz = 24000;
        woodGroup.minMovementHertz = 8000;

        stoneGroup = new SubstanceFXGroup();
        stoneGroup.grabSound = "mvr_stone_start";
        stoneGroup.releaseSound = "mvr_stone_stop";
        stoneGroup.movementLoop = "mvr_stone_loop";
        stoneGroup.minMovementVolume = 0;
        stoneGroup.maxMovementVolume = 1f;
        stoneGroup.maxMovementHertz = 24000;
        stoneGroup.minMovementHertz = 8000;

        treeTrunkGroup = new SubstanceFXGroup();
        treeTrunkGroup.grabSound = "mvr_treeTrunk_start";
        treeTrunkGroup.releaseSound = "mvr_treeTrunk_stop";
        treeTrunkGroup.movementLoop = "mvr_treeTrunk_loop";
        treeTrunkGroup.minMovementVolume = 0.2f;
        treeTrunkGroup.maxMovementVolume = 1f;
        treeTrunkGroup.maxMovementHertz = 24000;
        treeTrunkGroup.minMovementHertz = 8000;

        // Water uses the wood grab and release names but has its own loop and bounce.
        waterGroup = new SubstanceFXGroup();
        waterGroup.grabSound = "mvr_wood_start";
        waterGroup.releaseSound = "mvr_wood_stop";
        waterGroup.movementLoop = "mvr_water_loop";
        waterGroup.bounceSound = "mvr_water_bounce";
        waterGroup.minMovementVolume = 0.2f;
        waterGroup.maxMovementVolume = 1f;
        waterGroup.maxMovementHertz = 24000;
        waterGroup.minMovementHertz = 8000;

        metalScrapeGroup = new SubstanceFXGroup();
        metalScrapeGroup.grabSound = "mvr_metalScrape_start";
        metalScrapeGroup.releaseSound = "mvr_metalScrape_stop";
        metalScrapeGroup.movementLoop = "mvr_metalScrape_loop";
        metalScrapeGroup.bounceSound = "mvr_water_bounce";
        metalScrapeGroup.minMovementVolume = 0f;
        metalScrapeGroup.maxMovementVolume = 1f;
        metalScrapeGroup.maxMovementHertz = 24000;
        metalScrapeGroup.minMovementHertz = 4000;

        // Minecart uses the metal scrape grab and release names with its own loop.
        minecartGroup = new SubstanceFXGroup();
        minecartGroup.grabSound = "mvr_metalScrape_start";
        minecartGroup.releaseSound = "mvr_metalScrape_stop";
        minecartGroup.movementLoop = "mvr_minecart_loop";
        minecartGroup.bounceSound = "mvr_water_bounce";
        minecartGroup.minMovementVolume = 0f;
        minecartGroup.maxMovementVolume = 1f;
        minecartGroup.maxMovementHertz = 24000;
        minecartGroup.minMovementHertz = 8000;

        // This is the group returned for SubstanceType.Metal. There is no separate plain metal
        // group.
        metalSlideGroup = new SubstanceFXGroup();
        metalSlideGroup.grabSound = "mvr_metalSlide_start";
        metalSlideGroup.releaseSound = "mvr_metalSlide_stop";
        metalSlideGroup.movementLoop = "mvr_metalSlide_loop";
        metalSlideGroup.bounceSound = "mvr_water_bounce";
        metalSlideGroup.minMovementVolume = 0f;
        metalSlideGroup.maxMovementVolume = 1f;
        metalSlideGroup.maxMovementHertz = 24000;
        metalSlideGroup.minMovementHertz = 4000;

        metalSpinGroup = new SubstanceFXGroup();
        metalSpinGroup.grabSound = "mvr_metalSpin_start";
        metalSpinGroup.releaseSound = "mvr_metalSpin_stop";
        metalSpinGroup.movementLoop = "mvr_metalSpin_loop";
        metalSpinGroup.bounceSound = "mvr_water_bounce";
        metalSpinGroup.minMovementVolume = 0.2f;
        metalSpinGroup.maxMovementVolume = 1f;
        metalSpinGroup.maxMovementHertz = 24000;
        metalSpinGroup.minMovementHertz = 8000;

        metalDoorGroup = new SubstanceFXGroup();
        metalDoorGroup.grabSound = "mvr_metalDoor_start";
        metalDoorGroup.releaseSound = "mvr_metalDoor_stop";
        metalDoorGroup.movementLoop = "mvr_metalDoor_loop";
        metalDoorGroup.bounceSound = "mvr_water_bounce";
        metalDoorGroup.minMovementVolume = 0.6f;
        metalDoorGroup.maxMovementVolume = 1f;
        metalDoorGroup.maxMovementHertz = 24000;
        metalDoorGroup.minMovementHertz = 8000;

        // The elevator uses the vertical crane grab and release names with its own loop.
        elevatorGroup = new SubstanceFXGroup();
        elevatorGroup.grabSound = "mvr_craneVertical_start";
        elevatorGroup.releaseSound = "mvr_craneVertical_stop";
        elevatorGroup.movementLoop = "mvr_elevator_loop";
        elevatorGroup.bounceSound = "mvr_water_bounce";
        elevatorGroup.minMovementVolume = 0.2f;
        elevatorGroup.maxMovementVolume = 1f;
        elevatorGroup.maxMovementHertz = 24000;
        elevatorGroup.minMovementHertz = 8000;

        // Volume stays between 0.7 and 1, and the cutoff floor is the lowest in the table at 2000
        // Hz.
        craneLateralGroup = new SubstanceFXGroup();
        craneLateralGroup.grabSound = "mvr_craneLateral_start";
        craneLateralGroup.releaseSound = "mvr_craneLateral_stop";
        craneLateralGroup.movementLoop = "mvr_craneLateral_loop";
        craneLateralGroup.bounceSound = "mvr_water_bounce";
        craneLateralGroup.minMovementVolume = 0.7f;
        craneLateralGroup.maxMovementVolume = 1f;
        craneLateralGroup.maxMovementHertz = 24000;
        craneLateralGroup.minMovementHertz = 2000;

        craneVerticalGroup = new SubstanceFXGroup();
        craneVerticalGroup.grabSound = "mvr_craneVertical_start";
        craneVerticalGroup.releaseSound = "mvr_craneVertical_stop";
        craneVerticalGroup.movementLoop = "mvr_craneVertical_loop";
        craneVerticalGroup.bounceSound = "mvr_water_bounce";
        craneVerticalGroup.minMovementVolume = 0.7f;
        craneVerticalGroup.maxMovementVolume = 1f;
        craneVerticalGroup.maxMovementHertz = 24000;
        craneVerticalGroup.minMovementHertz = 2000;

        waterLogGroup = new SubstanceFXGroup();
        waterLogGroup.grabSound = "mvr_waterLog_start";
        waterLogGroup.releaseSound = "mvr_waterLog_stop";
        waterLogGroup.movementLoop = "mvr_waterLog_loop";
        waterLogGroup.bounceSound = "mvr_water_bounce";
        waterLogGroup.minMovementVolume = 0.2f;
        waterLogGroup.maxMovementVolume = 1f;
        waterLogGroup.maxMovementHertz = 24000;
        waterLogGroup.minMovementHertz = 8000;

        pistonVerticalGroup = new SubstanceFXGroup();
        pistonVerticalGroup.grabSound = "mvr_pistonVertical_start";
        pistonVerticalGroup.releaseSound = "mvr_pistonVertical_stop";
        pistonVerticalGroup.movementLoop = "mvr_pistonVertical_loop";
        pistonVerticalGroup.bounceSound = "mvr_water_bounce";
        pistonVerticalGroup.minMovementVolume = 0.6f;
        pistonVerticalGroup.maxMovementVolume = 1f;
        pistonVerticalGroup.maxMovementHertz = 24000;
        pistonVerticalGroup.minMovementHertz = 4000;

        // Minimum and maximum volume are both 1, so this range has no spread. The car and car
        // platform groups below are the same.
        craneRotateGroup = new SubstanceFXGroup();
        craneRotateGroup.grabSound = "mvr_craneJunkyardRotate_start";
        craneRotateGroup.releaseSound = "mvr_craneJunkyardRotate_stop";
        craneRotateGroup.movementLoop = "mvr_craneJunkyardRotate_loop";
        craneRotateGroup.bounceSound = "mvr_water_bounce";
        craneRotateGroup.minMovementVolume = 1f;
        craneRotateGroup.maxMovementVolume = 1f;
        craneRotateGroup.maxMovementHertz = 24000;
        craneRotateGroup.minMovementHertz = 2000;

        carDragGroup = new SubstanceFXGroup();
        carDragGroup.grabSound = "mvr_car_start";
        carDragGroup.releaseSound = "mvr_car_stop";
        carDragGroup.movementLoop = "mvr_car_loop";
        carDragGroup.bounceSound = "mvr_water_bounce";
        carDragGroup.minMovementVolume = 1f;
        carDragGroup.maxMovementVolume = 1f;
        carDragGroup.maxMovementHertz = 24000;
        carDragGroup.minMovementHertz = 2000;

        carPlatformGroup = new SubstanceFXGroup();
        carPlatformGroup.grabSound = "mvr_carPlatform_start";
        carPlatformGroup.releaseSound = "mvr_carPlatform_stop";
        carPlatformGroup.movementLoop = "mvr_carPlatform_loop";
        carPlatformGroup.bounceSound = "mvr_water_bounce";
        carPlatformGroup.minMovementVolume = 1f;
        carPlatformGroup.maxMovementVolume = 1f;
        carPlatformGroup.maxMovementHertz = 24000;
        carPlatformGroup.minMovementHertz = 2000;

        slidingJunkBridgeGroup = new SubstanceFXGroup();
        slidingJunkBridgeGroup.grabSound = "mvr_junkyardBridge_start";
        slidingJunkBridgeGroup.releaseSound = "mvr_junkyardBridge_stop";
        slidingJunkBridgeGroup.movementLoop = "mvr_junkyardBridge_loop";
        slidingJunkBridgeGroup.bounceSound = "mvr_water_bounce";
        slidingJunkBridgeGroup.minMovementVolume = 0.8f;
        slidingJunkBridgeGroup.maxMovementVolume = 1f;
        slidingJunkBridgeGroup.maxMovementHertz = 24000;
        slidingJunkBridgeGroup.minMovementHertz = 2000;

        truckRotatorGroup = new SubstanceFXGroup();
        truckRotatorGroup.grabSound = "mvr_junkyardTruck_start";
        truckRotatorGroup.releaseSound = "mvr_junkyardTruck_stop";
        truckRotatorGroup.movementLoop = "mvr_junkyardTruck_loop";
        truckRotatorGroup.bounceSound = "mvr_water_bounce";
        truckRotatorGroup.minMovementVolume = 0.5f;
        truckRotatorGroup.maxMovementVolume = 1f;
        truckRotatorGroup.maxMovementHertz = 24000;
        truckRotatorGroup.minMovementHertz = 2000;

        powerRelayGroup = new SubstanceFXGroup();
        powerRelayGroup.grabSound = "mvr_powerRelay_start";
        powerRelayGroup.releaseSound = "mvr_powerRelay_stop";
        powerRelayGroup.movementLoop = "mvr_powerRelay_loop";
        powerRelayGroup.bounceSound = "mvr_water_bounce";
        powerRelayGroup.minMovementVolume = 0.5f;
        powerRelayGroup.maxMovementVolume = 1f;
        powerRelayGroup.maxMovementHertz = 24000;
        powerRelayGroup.minMovementHertz = 2000;

        // Its cutoff floor of 9000 Hz is the highest of any group.
        chainLinkFenceGroup = new SubstanceFXGroup();
        chainLinkFenceGroup.grabSound = "mvr_fence_start";
        chainLinkFenceGroup.releaseSound = "mvr_fence_stop";
        chainLinkFenceGroup.movementLoop = "mvr_fence_loop";
        chainLinkFenceGroup.bounceSound = "mvr_water_bounce";
        chainLinkFenceGroup.minMovementVolume = 0.5f;
        chainLinkFenceGroup.maxMovementVolume = 1f;
        chainLinkFenceGroup.maxMovementHertz = 24000;
        chainLinkFenceGroup.minMovementHertz = 9000;
    }

    /// <summary>
    /// Builds the groups on first use, then maps the enum to its group. Metal resolves to
    /// metalSlideGroup. The default branch catches None and any value cast from outside the enum,
    /// logs an error and returns null. The Play helpers filter out None before calling, so for them
    /// only out-of-range values reach it.
    /// </summary>
    public static SubstanceFXGroup GetSoundGroup(SubstanceType substance)
    {
        // woodGroup is the first field InitializeFXSubstances assigns, so it stands in for the
        // whole table.
        if (woodGroup == null) InitializeFXSubstances();
        switch (substance)
        {
            case SubstanceType.Wood:
                return woodGroup;
            case SubstanceType.Stone:
                return stoneGroup;
            case SubstanceType.TreeTrunk:
                return treeTrunkGroup;
            case SubstanceType.Water:
                return waterGroup;
            case SubstanceType.Metal:
                return metalSlideGroup;
            case SubstanceType.MetalScrape:
                return metalScrapeGroup;
            case SubstanceType.MetalSpin:
                return metalSpinGroup;
            case SubstanceType.MetalDoor:
                return metalDoorGroup;
            case SubstanceType.Elevator:
                return elevatorGroup;
            case SubstanceType.CraneLateral:
                return craneLateralGroup;
            case SubstanceType.CraneVertical:
                return craneVerticalGroup;
            case SubstanceType.Minecart:
                return minecartGroup;
            case SubstanceType.WaterLog:
                return waterLogGroup;
            case SubstanceType.PistonVertical:
                return pistonVerticalGroup;
            case SubstanceType.CraneJunkyardRotate:
                return craneRotateGroup;
            case SubstanceType.Car:
                return carDragGroup;
            case SubstanceType.CarPlatform:
                return carPlatformGroup;
            case SubstanceType.RotatingTruck:
                return truckRotatorGroup;
            case SubstanceType.SlidingJunkBridge:
                return slidingJunkBridgeGroup;
            case SubstanceType.PowerRelay:
                return powerRelayGroup;
            case SubstanceType.ChainLinkFence:
                return chainLinkFenceGroup;
            default:
                Debug.LogError("No SubstanceFXGroup for substance type " + substance + " could be found!");
                return null;
        }
    }

    /// <summary>
    /// A one-shot at the transform at full volume. Unlike the loop, it does not follow the object
    /// afterwards.
    /// </summary>
    public static void PlayGrabSound(Transform soundSource, SubstanceType substance)
    {
        if (substance == SubstanceType.None)
            return;

        MasterAudio.PlaySound3DAtTransform(GetSoundGroup(substance).grabSound, soundSource, 1f);
    }

    public static PlaySoundResult PlayMovementLoop(Transform soundSource, SubstanceType substance)
    {
        // None means the object makes no sound, so there is no loop. The loop follows the
        // transform, so it tracks the object while it moves.
        if (substance == SubstanceType.None)
            return null;

        // The returned PlaySoundResult is what SetLowPassFilter takes later.
        return MasterAudio.PlaySound3DFollowTransform(GetSoundGroup(substance).movementLoop, soundSource, 1f);
    }

    public static void PlayReleaseSound(Transform soundSource, SubstanceType substance)
    {
        if (substance == SubstanceType.None)
            return;

        MasterAudio.PlaySound3DAtTransform(GetSoundGroup(substance).releaseSound, soundSource, 1f);
    }

    /// <summary>
    /// For wood, stone and tree trunk the group has no bounceSound, so the name passed here is
    /// null.
    /// </summary>
    public static void PlayBounceSound(Transform soundSource, SubstanceType substance)
    {
        if (substance == SubstanceType.None)
            return;

        MasterAudio.PlaySound3DAtTransform(GetSoundGroup(substance).bounceSound, soundSource, 1f);
    }

    /// <summary>
    /// The cutoff is linear in normalizedSpeed with no clamping. With the defaults, speed 0 gives
    /// 8000 Hz, speed 0.5 gives 15000 Hz and speed 1 gives 22000 Hz. Speed 1.2 gives 24800 Hz,
    /// above max. With a group's own range, such as chain link fence (9000 to 24000), speed 0.5
    /// gives 16500 Hz. sound must be non-null, and PlayMovementLoop returns null for None.
    /// </summary>
    public static void SetLowPassFilter(PlaySoundResult sound, float normalizedSpeed, float min = 8000f, float max = 22000f)
    {
        sound.ActingVariation.LowPassFilter.cutoffFrequency = normalizedSpeed * (max - min) + min;
    }

    /// <summary>
    /// Three dips of shrinking depth, each followed by a return to startY. With weight 2 the dips
    /// are 0.5, 0.3 and 0.1 units. The six steps take 0.2, 0.2, 0.18, 0.2, 0.18 and 0.2 s, 1.16 s
    /// in total.
    /// </summary>
    public static Sequence GetBounceSequence(Transform t, float weight)
    {
        Sequence s = DOTween.Sequence();
        // The height is captured when the sequence is built, not when it plays, and every step
        // tweens the absolute world Y back to it.
        float startY = t.position.y;
        s.Append(t.DOMoveY(startY - 0.25f * weight, 0.2f).SetEase(Ease.InOutQuad));
        s.Append(t.DOMoveY(startY, 0.2f).SetEase(Ease.InOutQuad));
        s.Append(t.DOMoveY(startY - 0.15f * weight, 0.18f).SetEase(Ease.InOutQuad));
        s.Append(t.DOMoveY(startY, 0.2f).SetEase(Ease.InOutQuad));
        s.Append(t.DOMoveY(startY - 0.05f * weight, 0.18f).SetEase(Ease.InOutQuad));
        s.Append(t.DOMoveY(startY, 0.2f).SetEase(Ease.InOutQuad));

        // Lets DOTween reuse the sequence object once it has been killed, so a stored reference
        // must not be used after that.
        s.SetRecyclable(true);

        return s;
    }

    /// <summary>
    /// A plain data holder. Only InitializeFXSubstances fills these fields here. Cutoffs are whole
    /// hertz and volumes are 0 to 1 floats.
    /// </summary>
    public class SubstanceFXGroup
    {
        public string grabSound;
        public string releaseSound;
        public string movementLoop;
        public string bounceSound;
        public int minMovementHertz;
        public int maxMovementHertz;
        public float minMovementVolume;
        public float maxMovementVolume;
    }

}
