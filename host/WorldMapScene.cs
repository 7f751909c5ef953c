// Stands in for the world map's scene file: a world-space map 4 m in front of the rig (1 canvas unit = 1 cm),
// one page per world with a node per playable level, the arrows, the level info panel, a hanging picture,
// a title that turns to the cursor, the controller's tooltips and the EventSystem with the pointer's input
// module. The session (SessionManager + SaveManager) is the one the menu left running.
using System.Collections.Generic;
using PrineVia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Scene = SceneLookup.ImaginaryFriendScene;

public static class WorldMapScene
{
    /// <summary>
    /// Metres from the rig to the map, also used as the depth when nodes are placed by yaw.
    /// </summary>
    public const float Distance = 4f;
    /// <summary>
    /// Dividing by this turns metres into canvas units.
    /// </summary>
    const float CanvasScale = 0.01f;

    /// <summary>Yaw of each world's level nodes, in play order: "aim yaw 0" points at that node.</summary>
    public static readonly float[][] NodeYaws =
    {
        new[] { -24f, -12f, 0f, 12f, 24f },
        new[] { -18f, -6f, 6f, 18f },
        new[] { -18f, -6f, 6f, 18f },
    };

    /// <summary>
    /// Each row pairs index by index with the same row of NodeYaws, and both hold 5, 4 and 4
    /// entries.
    /// </summary>
    static readonly Scene[][] Worlds =
    {
        new[] { Scene.Forest01, Scene.Forest02, Scene.Forest03, Scene.Forest04, Scene.Forest05 },
        new[] { Scene.Caves01, Scene.Caves02, Scene.Caves03, Scene.Caves04 },
        new[] { Scene.Junkyard01, Scene.Junkyard02, Scene.Junkyard03, Scene.Junkyard04 },
    };

    public static void Build()
    {
        // The root sits at the scene root, Distance metres ahead of the origin where the camera
        // rig is built.
        GameObject root = Ui("WorldMap", null, Vector2.zero, new Vector2(600f, 400f));
        root.transform.position = new Vector3(0f, 0f, Distance);
        root.transform.localScale = Vector3.one * CanvasScale;
        WorldMapController controller = root.AddComponent<WorldMapController>();
        root.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        root.AddComponent<GraphicRaycaster>();

        // One icon is loaded once and shared by every node of every world.
        Transform icon = Resources.Load<Transform>("WorldMapLevelButtonSprite");
        string[] names = { "ForestMap", "CavesMap", "JunkyardMap" };
        // Three pages, one for each entry of names and Worlds.
        controller.maps = new WorldMapMap[3];
        for (int w = 0; w < 3; w++)
        {
            GameObject page = Ui(names[w], root.transform, Vector2.zero, new Vector2(480f, 300f));
            // Each page carries its own Canvas and GraphicRaycaster, so its nodes take pointer
            // rays.
            page.AddComponent<Canvas>();
            page.AddComponent<GraphicRaycaster>();
            WorldMapMap map = page.AddComponent<WorldMapMap>();
            // A new list in play order, so changing it leaves Worlds untouched.
            map.levelOrder = new List<Scene>(Worlds[w]);
            Image(Ui("Background", page.transform, Vector2.zero, new Vector2(480f, 300f)));
            for (int i = 0; i < Worlds[w].Length; i++)
            {
                // A node's x is where a ray at its yaw from the rig crosses the plane Distance
                // metres ahead, in canvas units: for 12°, 4 × tan 12° ≈ 0.850 m, or 85 units; for
                // 24°, about 178 units.
                float x = Distance * Mathf.Tan(NodeYaws[w][i] * Mathf.Deg2Rad) / CanvasScale;
                // The node takes its scene's enum name, such as Forest01.
                GameObject node = Ui(Worlds[w][i].ToString(), page.transform, new Vector2(x, 0f), new Vector2(40f, 40f));
                Image(node);
                WorldMapLevelButton button = node.AddComponent<WorldMapLevelButton>();
                button.targetScene = Worlds[w][i];
                button.levelButtonSprite = icon;
            }
            controller.maps[w] = map;
        }

        // The arrows sit at x = ±270, inside the root's 300-unit half-width.
        controller.previousButton = Arrow("PreviousButton", root.transform, -270f, controller.PreviousMap);
        controller.nextButton = Arrow("NextButton", root.transform, 270f, controller.NextMap);

        GameObject title = Ui("WorldMapTitle", root.transform, new Vector2(0f, 200f), new Vector2(200f, 50f));
        Image(title);
        UILookAtCursor look = title.AddComponent<UILookAtCursor>();
        EventTrigger titleTrigger = title.AddComponent<EventTrigger>();
        // Pointer enter and exit on the title's Image call the look component's hover handlers.
        Listen(titleTrigger, EventTriggerType.PointerEnter, look.OnHoverEnter);
        Listen(titleTrigger, EventTriggerType.PointerExit, look.OnHoverExit);

        GameObject hanging = Ui("HangingPicture", root.transform, new Vector2(-200f, 200f), new Vector2(80f, 60f));
        Image(hanging);
        GameObject frame = Ui("Frame", hanging.transform, Vector2.zero, new Vector2(80f, 60f));
        // The frame ignores raycasts, so the pointer lands on the picture's own Image.
        Image(frame).raycastTarget = false;
        hanging.AddComponent<WorldMapHangingPicture>().targetTransform = frame.transform;

        // The panel draws on its own canvas with no raycaster, so it never takes the pointer off a node.
        GameObject panel = Ui("LevelInfo", root.transform, Vector2.zero, new Vector2(160f, 80f));
        panel.AddComponent<Canvas>();
        WorldMapLevelInfo info = panel.AddComponent<WorldMapLevelInfo>();
        info.levelName = Label(Ui("LevelName", panel.transform, new Vector2(0f, 20f), new Vector2(150f, 30f)), "");
        info.levelNumberBox = Image(Ui("LevelNumberBox", panel.transform, new Vector2(-60f, -20f), new Vector2(40f, 30f)));
        info.levelNumber = Label(Ui("LevelNumber", info.levelNumberBox.transform, Vector2.zero, new Vector2(40f, 30f)), "");
        info.treasureBox = Image(Ui("TreasureBox", panel.transform, new Vector2(60f, -20f), new Vector2(30f, 30f)));
        info.treasureCheck = Image(Ui("TreasureCheck", info.treasureBox.transform, Vector2.zero, new Vector2(30f, 30f)));
        info.scribbleBorder = Image(Ui("ScribbleBorder", panel.transform, Vector2.zero, new Vector2(160f, 80f)));
        // The highlight hangs off the root, not the panel, so the loop below misses it and its
        // raycast flag is cleared separately.
        info.mapNodeHighlight = Image(Ui("MapNodeHighlight", root.transform, Vector2.zero, new Vector2(50f, 50f)));
        // true includes inactive children, so graphics that are switched off now still never catch
        // the pointer later.
        foreach (Graphic g in panel.GetComponentsInChildren<Graphic>(true)) g.raycastTarget = false;
        info.mapNodeHighlight.raycastTarget = false;

        Scenes.ControllerUI();
    }

    static GameObject Ui(string name, Transform parent, Vector2 position, Vector2 size)
    {
        GameObject go = new GameObject(name);
        RectTransform rect = go.AddComponent<RectTransform>();
        // worldPositionStays false keeps the local values as given, so children of the 0.01-scaled
        // root are not rescaled.
        if (parent != null) rect.SetParent(parent, false);
        rect.sizeDelta = size;
        rect.localPosition = new Vector3(position.x, position.y, 0f);
        return go;
    }

    static Image Image(GameObject go)
    {
        return go.AddComponent<Image>();
    }

    static Text Label(GameObject go, string text)
    {
        Text label = go.AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// A 40 by 60 button backed by an image; the controller's fields hold the returned Image, not
    /// the Button.
    /// </summary>
    static Image Arrow(string name, Transform parent, float x, UnityEngine.Events.UnityAction onClick)
    {
        GameObject go = Ui(name, parent, new Vector2(x, 0f), new Vector2(40f, 60f));
        Image image = Image(go);
        go.AddComponent<Button>().onClick.AddListener(onClick);
        return image;
    }

    /// <summary>
    /// Wraps a parameterless action as an EventTrigger entry and ignores the event data.
    /// </summary>
    static void Listen(EventTrigger trigger, EventTriggerType type, UnityEngine.Events.UnityAction action)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = type;
        entry.callback.AddListener(data => action());
        trigger.triggers.Add(entry);
    }
}
