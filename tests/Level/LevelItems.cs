// Stands in for the items part of a level's scene file: the item icons, a torch and a key lying on the path, the
// lock that lets the gate sequence open the gate, the inventory and its HUD, the level's
// treasure (the roster's for this level) with its notification, the imaginary items manager with
// a slingshot spot (its target and tutorial) and a horn spot, and the kid's thought bubble, wired
// as the inspector would.
using UnityEngine;

public static partial class LevelScene
{
    /// <summary>
    /// Precondition for calling this: the scene already holds GameManagers, a PrineVia.TBCameraRig
    /// and a LevelDefinitions. It also needs _iconTutorial with at least one display position,
    /// because BuildTreasure writes into displayPositions[0]. The order within the method is also
    /// fixed: the Key item and its lock come before the horn spot that asks for the Key.
    /// </summary>
    static partial void BuildItems()
    {
        // FindObjectOfType returns null when no GameManagers exists, so the .gameObject access
        // would throw rather than create a host.
        InteractionIconManager icons = Object.FindObjectOfType<GameManagers>().gameObject.AddComponent<InteractionIconManager>();
        // No interaction sprite sets are given; only the item sprites below are mapped.
        icons.interactionSets = new InteractionIconManager.InteractionSpriteSet[0];
        GameObject iconPrefab = Prefab("InteractionIcon");
        iconPrefab.layer = Layers.kidInteraction;
        // The icon prefab's sphere collider is a trigger, so icons never block movement.
        iconPrefab.AddComponent<SphereCollider>().isTrigger = true;
        icons.interactionIconPrefab = iconPrefab.AddComponent<InteractionIcon>();
        icons.interactionIconPrefab.actionIconRenderer = Child(iconPrefab, "ActionIcon", Vector3.zero).gameObject.AddComponent<SpriteRenderer>();
        icons.interactionIconPrefab.nodeRenderer = Child(iconPrefab, "Node", Vector3.zero).gameObject.AddComponent<SpriteRenderer>();
        // Only Torch and Key get a sprite; any other item type has no entry in this list.
        icons.itemSets = new[]
        {
            new InteractionIconManager.ItemSpriteSet { itemType = Item.Types.Torch, sprite = Blank("icon_torch") },
            new InteractionIconManager.ItemSpriteSet { itemType = Item.Types.Key, sprite = Blank("icon_key") }
        };

        LevelItem("Torch", Item.Types.Torch, new Vector3(0.5f, 0.2f, 3f));
        LevelItem("Key", Item.Types.Key, new Vector3(-0.5f, 0.2f, 5f));

        GameObject lockObject = new GameObject("KeyLock");
        lockObject.layer = Layers.kidInteraction;
        lockObject.transform.position = new Vector3(3f, 0.5f, 7f);
        lockObject.AddComponent<BoxCollider>().size = Vector3.one * 0.4f;
        // The Key is consumed here, since the kid's interaction animation is PickUpAndStash and
        // itemRequirement is Key.
        KidButton gateLock = lockObject.AddComponent<KidButton>();
        gateLock.itemRequirement = Item.Types.Key;
        gateLock.interactionLocation = Child(lockObject, "KidSpot", new Vector3(0f, -0.5f, -0.9f));
        gateLock.interactionAnimation = KidInteractiveObject.Animations.PickUpAndStash;
        // A fresh ObjectEvent is assigned before adding the listener, so PlayNextActionGroup is
        // its only listener.
        gateLock.toggleOnEvents = new ObjectEvent();
        // The lock does not unlock the Gate itself; it advances GateSequence by one action group.
        gateLock.toggleOnEvents.AddListener(GateSequence.PlayNextActionGroup);

        GameObject hud = new GameObject("Inventory");
        // The HUD is parented to the camera rig without keeping world position, so its slots sit
        // in the rig's local space and follow the view.
        hud.transform.SetParent(Object.FindObjectOfType<PrineVia.TBCameraRig>().transform, false);
        hud.AddComponent<Inventory>();
        InventoryUI slots = hud.AddComponent<InventoryUI>();
        slots.slots = new SpriteRenderer[2];
        // The two slots are placed at x = -0.3 + 0.15 * i, giving -0.3 for slot 0 and -0.15 for
        // slot 1, both at y -0.5 and z 1. Each is deactivated until the inventory has something to
        // show.
        for (int i = 0; i < slots.slots.Length; i++)
        {
            slots.slots[i] = Child(hud, "Slot" + i, new Vector3(-0.3f + 0.15f * i, -0.5f, 1f)).gameObject.AddComponent<SpriteRenderer>();
            slots.slots[i].gameObject.SetActive(false);
        }

        // This may build nothing when the roster assigns no treasure to this level.
        BuildTreasure(new Vector3(2f, 0.3f, 5f));

        GameObject notification = new GameObject("TreasureNotification");
        notification.transform.SetParent(Object.FindObjectOfType<PrineVia.TBCameraRig>().transform, false);
        TreasureNotification note = notification.AddComponent<TreasureNotification>();
        // The notification text object is a child of the camera rig, so it appears 1.5 ahead and
        // 0.3 below the view.
        note.notification = Child(notification, "TreasureFound", new Vector3(0f, -0.3f, 1.5f)).gameObject;
        note.notification.AddComponent<TextMesh>().text = "Treasure found!";

        GameObject hornPrefab = Prefab("ImaginaryHorn");
        ImaginaryItem horn = hornPrefab.AddComponent<ImaginaryItem>();
        horn.itemType = ImaginaryItem.Type.Horn;
        horn.localPositionOffset = new Vector3(0f, 0.05f, 0.1f);
        GameObject slingPrefab = Prefab("ImaginarySlingshot");
        // The component is a SlingshotImaginaryItem, but it is held as ImaginaryItem so it fits
        // the def's prefab field next to the horn.
        ImaginaryItem sling = slingPrefab.AddComponent<SlingshotImaginaryItem>();
        sling.itemType = ImaginaryItem.Type.Slingshot;
        // An Animator and a SlingshotAnim sit together on the model child, not on the prefab root.
        Child(slingPrefab, "SlingshotModel", Vector3.zero).gameObject.AddComponent<Animator>().gameObject.AddComponent<SlingshotAnim>();
        ImaginaryItemsManager imaginary = new GameObject("ImaginaryItemsManager").AddComponent<ImaginaryItemsManager>();
        imaginary.imaginaryItemDefs = new[]
        {
            new ImaginaryItemsManager.ImaginaryItemDef { prefab = horn, itemType = ImaginaryItem.Type.Horn },
            new ImaginaryItemsManager.ImaginaryItemDef { prefab = sling, itemType = ImaginaryItem.Type.Slingshot }
        };
        // The slingshot spot comes first: the slingshot tutorial watches the first spot it finds.
        ImaginarySpot("SlingshotSpot", ImaginaryItem.Type.Slingshot, Item.Types.Torch, new Vector3(-2.5f, 0.3f, 5f));
        // The horn spot asks for the Key, which the gate lock above also asks for; the slingshot
        // spot asks for the Torch.
        ImaginarySpot("HornSpot", ImaginaryItem.Type.Horn, Item.Types.Key, new Vector3(-6f, 0.3f, 11f));
        GameObject target = new GameObject("SlingshotTarget");
        target.transform.position = new Vector3(-2.5f, 1.5f, 12f);
        target.AddComponent<BoxCollider>().size = Vector3.one * 0.6f;
        // With startOnLoad set, the slingshot tutorial runs as the level loads. It shows its first
        // bubble near the slingshot spot and its second over the target.
        TutorialSequences slingshotTutorial = new GameObject("SlingshotTutorial").AddComponent<TutorialSequences>();
        slingshotTutorial.sequence = TutorialSequences.Sequence.UseSlingshot;
        slingshotTutorial.startOnLoad = true;
        // The SlingshotTarget goes on the object that carries the 0.6 box collider created just
        // above.
        slingshotTutorial.target = target.AddComponent<SlingshotTarget>();
        slingshotTutorial.displayPositions = new[]
        {
            new TutorialSequences.DisplayPositions { transform = Marker("SlingshotBubble", new Vector3(-1.5f, 2f, 6f), slingshotTutorial.transform) },
            new TutorialSequences.DisplayPositions { transform = Marker("TargetBubble", new Vector3(-2.5f, 2.3f, 12f), slingshotTutorial.transform) }
        };

        // The thought bubble the kid shows when he imagines an item: its art (three bubbles) and flash.
        GameObject thought = new GameObject("ThoughtBubble");
        // The three bubbles hang under one art child, apart from the flash particles, so the art
        // can be handled as one piece.
        Transform art = Child(thought, "ThoughtBubbleArt", Vector3.zero);
        ThoughtBubble bubble = thought.AddComponent<ThoughtBubble>();
        bubble.smallBubble = Child(art.gameObject, "SmallBubble", new Vector3(0.1f, -0.3f, 0f));
        bubble.medBubble = Child(art.gameObject, "MediumBubble", new Vector3(0.2f, -0.15f, 0f));
        bubble.largeBubble = Child(art.gameObject, "LargeBubble", Vector3.zero);
        Child(thought, "FlashParticles", Vector3.zero).gameObject.AddComponent<ParticleSystem>();
        // A bare Player is only added when the scene has none, so an existing Player is never
        // duplicated.
        if (Object.FindObjectOfType<Player>() == null) new GameObject("Player").AddComponent<Player>();
    }

    /// <summary>An imaginary-item spot that asks for the kid's item, as the lock does, with a place for the kid to stand.</summary>
    static void ImaginarySpot(string name, ImaginaryItem.Type type, Item.Types item, Vector3 position)
    {
        // The spot sits on the kid interaction layer, as items, the lock and the treasure do.
        GameObject spot = new GameObject(name);
        spot.layer = Layers.kidInteraction;
        spot.transform.position = position;
        spot.AddComponent<BoxCollider>().size = Vector3.one * 0.5f;
        KidImaginaryItemLocation location = spot.AddComponent<KidImaginaryItemLocation>();
        location.itemType = type;
        location.itemRequirement = item;
        // The kid's standing point is offset 0.8 back along z and 0.3 down from the spot.
        location.interactionLocation = Child(spot, "KidSpot", new Vector3(0f, -0.3f, -0.8f));
    }

    static Item LevelItem(string name, Item.Types type, Vector3 position)
    {
        GameObject go = new GameObject(name);
        go.layer = Layers.kidInteraction;
        go.transform.position = position;
        go.AddComponent<BoxCollider>().size = Vector3.one * 0.4f;
        // Each item gets a real model child and an imaginary model child under the item object.
        Item item = go.AddComponent<Item>();
        item.type = type;
        item.realModel = Child(go, name + "Model", Vector3.zero).gameObject;
        // The real model gets a MeshRenderer but no mesh or material.
        item.realModel.AddComponent<MeshRenderer>();
        item.imaginaryModel = Child(go, name + "Imaginary", Vector3.zero).gameObject;
        // Only the real model shows at first; the imaginary one starts inactive.
        item.imaginaryModel.SetActive(false);
        return item;
    }

    /// <summary>The treasure the roster assigns to this level, as its nested model prefab.</summary>
    static void BuildTreasure(Vector3 position)
    {
        SceneLookup.ImaginaryFriendScene level = Object.FindObjectOfType<LevelDefinitions>().levelID;
        TreasureRoster.TreasureType type = TreasureRoster.TreasureType.None;
        // When several roster pairs name this level, the last one wins, since the loop never
        // breaks.
        foreach (TreasureRoster.TreasurePairs pair in TreasureRoster.GetTreasurePairs())
            if (pair.targetScene == level) type = pair.treasure;
        // Returning here leaves _iconTutorial's first display position as it was.
        if (type == TreasureRoster.TreasureType.None) return;

        GameObject go = new GameObject("Treasure");
        go.layer = Layers.kidInteraction;
        go.transform.position = position;
        // The treasure gets a kinematic rigidbody with its box collider, as the grab bodies do.
        go.AddComponent<Rigidbody>().isKinematic = true;
        go.AddComponent<BoxCollider>().size = Vector3.one * 0.4f;
        TreasureModel model = Child(go, "TreasureModel", Vector3.zero).gameObject.AddComponent<TreasureModel>();
        model.treasureType = type;
        model.lowResModel = Child(model.gameObject, "LowRes", Vector3.zero).gameObject;
        model.hiResModel = Child(model.gameObject, "HiRes", Vector3.zero).gameObject;
        // The presentation angle turns the treasure 180 about y when it is shown.
        model.presentationAngle = new Vector3(0f, 180f, 0f);
        KidTreasure treasure = go.AddComponent<KidTreasure>();
        treasure.model = model;
        treasure.completable = true;
        treasure.interactionLocation = Child(go, "KidSpot", new Vector3(0f, -0.3f, -0.6f));
        // The icon tutorial's first bubble is pinned to the treasure, which is why that tutorial
        // must exist before BuildItems runs.
        _iconTutorial.displayPositions[0].transform = go.transform;
    }
}
