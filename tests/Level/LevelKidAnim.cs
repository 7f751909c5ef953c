// Stands in for the kid-animation part of a level's scene file: the ground's surface, the kid
// prefab's interaction variants, an emotion zone and a butterfly that catches the kid's eye (both
// back right of the start, clear of the path), the dog's attention target and the kid-dog
// interaction helper that scene events call, wired as the inspector would.
using UnityEngine;

public static class LevelKidAnim
{
    public static void Build()
    {
        // The forest floor is grass: footsteps and landings play its sounds.
        GameObject.Find("Ground").tag = "SurfaceGrass";

        // The kid prefab's KidAnim data: how many variants each KidInteractiveObject.Animations has.
        Object.FindObjectOfType<KidAnim>().interactionVariants = new[] { 1, 2, 2, 1, 1, 1, 2, 1, 2, 2, 2 };

        // A dark thicket: the kid grows nervous inside and returns to its default on leaving.
        GameObject thicket = new GameObject("NervousZone");
        thicket.transform.position = new Vector3(5f, 1f, -4.5f);
        EmotionTriggerZone zone = thicket.AddComponent<EmotionTriggerZone>();
        zone.setCurrentEmotion = true;
        zone.enterEmotion = KidEmotionController.Emotions.Nervous;
        zone.exitEmotion = KidEmotionController.Emotions.Default;
        zone.changeDuration = 1f;
        // The kinematic body makes the child volumes one compound trigger whose messages reach the zone.
        thicket.AddComponent<Rigidbody>().isKinematic = true;
        GameObject volume = new GameObject("Volume");
        volume.transform.SetParent(thicket.transform, false);
        volume.AddComponent<BoxCollider>().size = new Vector3(3f, 2f, 3f);

        // A butterfly: walking past it makes the kid react, point at it and watch it a while.
        GameObject butterfly = new GameObject("Butterfly");
        butterfly.transform.position = new Vector3(10.5f, 1.2f, -5f);
        KidAttentionTarget target = butterfly.AddComponent<KidAttentionTarget>();
        GameObject sight = new GameObject("ButterflyTrigger");
        sight.transform.position = new Vector3(8f, 1f, -5f);
        BoxCollider box = sight.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(1f, 2f, 3f);
        TriggerVolume trigger = sight.AddComponent<TriggerVolume>();
        trigger.OnEnter = new ObjectEvent();
        trigger.OnEnter.AddListener(target.SetThisAsAttentionTargetForDefaultDurationWithReaction);

        // Queued by the level's scripted events: the kid plays with the dog once it stands still.
        new GameObject("KidDogInteraction").AddComponent<KidDogInteractionHelper>();
        GameObject dogTarget = GameObject.Find("Dog/KidAttentionTarget");
        if (dogTarget != null && dogTarget.GetComponent<KidAttentionTarget>() == null) dogTarget.AddComponent<KidAttentionTarget>();
    }
}
