// Stands in for the camera part of a level scene file: the follow camera, two camera zones joined
// by a pair of zone triggers, the zone manager, and the level's climbing pieces (a raised ledge
// with a ladder, a step, a gap, a raft, a no-walk zone) in the first zone.
using UnityEngine;

public static partial class LevelScene
{
    /// <summary>The two zones: other parts put their zone objects under these.</summary>
    public static Transform ZoneA, ZoneB;

    static partial void BuildCamera()
    {
        GameObject cam = new GameObject("ThirdPersonFollowCamera");
        ProximityManager proximity = cam.AddComponent<ProximityManager>();
        proximity.proximityMask = (1 << Layers.ground) | (1 << Layers.obstacles);
        ThirdPersonFollowCamera follow = cam.AddComponent<ThirdPersonFollowCamera>();
        follow.cameraTrackingCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.3f), new Keyframe(1f, 1f));

        new GameObject("CameraZoneManager").AddComponent<CameraZoneManager>();

        // Zone A: the start, along +z from the kid. Its trigger at the far left (x -8, z 14) leads
        // to zone B.
        CameraZone a = Zone("CameraZone_A", Vector3.zero, true);
        ZoneA = a.transform;
        // Zone B: off to the side at x 40, with its own ground.
        CameraZone b = Zone("CameraZone_B", new Vector3(40f, 0f, 0f), false);
        ZoneB = b.transform;
        Ground("Ground_B", new Vector3(40f, -0.5f, 10f), new Vector3(20f, 1f, 40f), ZoneB);
        CameraZoneTrigger toB = ZoneTrigger("ZoneTrigger_AtoB", a, new Vector3(-8f, 1f, 14f), new Vector3(-8f, 0f, 16.5f), new Vector3(-8f, 0f, 11.5f));
        CameraZoneTrigger toA = ZoneTrigger("ZoneTrigger_BtoA", b, new Vector3(40f, 1f, 6f), new Vector3(40f, 0f, 3.5f), new Vector3(40f, 0f, 8.5f));
        toB.pairedZoneTrigger = toA;
        toA.pairedZoneTrigger = toB;

        // Far ahead (z 18 on), away from the puzzles: a ledge 3 high (above a jump) on the right,
        // climbed by the ladder on its near face. Its trigger stands out in front of the face, where
        // the kid climbs (half a unit out).
        Ground("Ledge", new Vector3(7f, 1.5f, 27f), new Vector3(4f, 3f, 4f), ZoneA);
        GameObject ladder = new GameObject("Ladder");
        ladder.transform.SetParent(ZoneA, false);
        ladder.transform.position = new Vector3(5f, 0f, 27f);
        ladder.transform.rotation = Quaternion.LookRotation(Vector3.right);
        BoxCollider box = ladder.AddComponent<BoxCollider>();
        box.center = new Vector3(0f, 1.5f, -0.5f);
        box.size = new Vector3(1.4f, 3f, 1f);
        ladder.AddComponent<Ladder>();

        // A step 0.8 high (a medium climb), and a pillar across a 2 wide gap past the ground's
        // right edge.
        Ground("Step", new Vector3(4f, 0.4f, 20f), new Vector3(1.5f, 0.8f, 1.5f), ZoneA);
        Ground("Pillar", new Vector3(13f, -0.5f, 23f), new Vector3(2f, 1f, 2f), ZoneA);

        // A low raft: standing on it raises its events and carries the kid.
        GameObject raft = Ground("Raft", new Vector3(0f, 0.1f, 20f), new Vector3(2f, 0.2f, 2f), ZoneA);
        raft.isStatic = false;
        KidStandingOnPlatformEvent stand = raft.AddComponent<KidStandingOnPlatformEvent>();
        stand.OnKidStandOnObject = new KidStandingOnPlatformEvent.GroundedEvent();
        stand.OnKidLeaveObject = new KidStandingOnPlatformEvent.GroundedEvent();
        raft.AddComponent<ParentOnEnter>();

        // A dark patch on the left that the kid will not stay in without a torch (its trigger is
        // on no ground or feeler layer, so the kid can step in).
        GameObject noWalk = new GameObject("NoWalkZone");
        noWalk.transform.SetParent(ZoneA, false);
        noWalk.transform.position = new Vector3(-6f, 1f, 6f);
        noWalk.AddComponent<BoxCollider>().size = new Vector3(3f, 2f, 3f);
        noWalk.AddComponent<NoWalkZone>();
    }

    static CameraZone Zone(string name, Vector3 position, bool starting)
    {
        GameObject z = new GameObject(name);
        z.transform.position = position;
        CameraZone zone = z.AddComponent<CameraZone>();
        zone.startingZone = starting;
        zone.height = 2.5f;
        zone.distance = 4f;
        return zone;
    }

    static CameraZoneTrigger ZoneTrigger(string name, CameraZone zone, Vector3 position, Vector3 exit, Vector3 entrance)
    {
        GameObject t = new GameObject(name);
        t.transform.SetParent(zone.transform, false);
        t.transform.position = position;
        t.AddComponent<BoxCollider>().size = new Vector3(4f, 2f, 1f);
        CameraZoneTrigger trigger = t.AddComponent<CameraZoneTrigger>();
        trigger.exitPoint = Child(t, "ExitPoint", Vector3.zero);
        trigger.exitPoint.position = exit;
        trigger.entrancePoint = Child(t, "EntrancePoint", Vector3.zero);
        trigger.entrancePoint.position = entrance;
        return trigger;
    }
}
