// Stands in for the main menu's scene file ("menu"): the session and save managers (one persisted
// object), the menu controller (first, as its early execution order), a world-space canvas 3 m in
// front of the rig holding the seven screens with their buttons, texts, images and sliders wired as
// the inspector would, the controller's tooltips and the EventSystem with the pointer's input module.
using PrineVia;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class MenuScene
{
    public static void Build()
    {
        GameObject session = new GameObject("SessionManager");
        session.AddComponent<SessionManager>();
        session.AddComponent<SaveManager>();
        new GameObject("MainMenuController").AddComponent<MainMenuController>();

        // A null parent leaves the canvas at the scene root; its 600 by 400 units are also the
        // size Screen gives every screen.
        GameObject root = Ui("MainMenu", null, Vector2.zero, new Vector2(600f, 400f));
        root.transform.position = new Vector3(0f, 0f, 3f);
        // At 0.01 the 600 by 400 canvas spans 6 m by 4 m in the world.
        root.transform.localScale = Vector3.one * 0.01f;
        // World space lets the canvas stand in the scene, and the GraphicRaycaster lets pointer
        // rays reach its graphics.
        root.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        root.AddComponent<GraphicRaycaster>();

        TitleScreenUI title = Screen<TitleScreenUI>("TitleScreen", root);
        title.playButton = Button("Play", title, new Vector2(0f, 0f), title.OnPlayButtonSelected).transform;
        title.optionsButton = Button("Options", title, new Vector2(0f, -60f), title.OnOptionsButtonSelected).transform;
        title.demoTag = Label("DemoTag", title.transform, new Vector2(200f, 150f), "DEMO");
        title.versionTag = Label("Version", title.transform, new Vector2(-250f, -180f), "");
        title.debugTag = Label("Copyright", title.transform, new Vector2(200f, -180f), "");
        // The logo is kept in no field, so no code reaches it after building.
        Label("Logo", title.transform, new Vector2(0f, 120f), "");

        SaveFileUI save = Screen<SaveFileUI>("SaveFileScreen", root);
        // Both titles share one spot, as do the Delete and Cancel buttons below, so each pair
        // overlaps while both are active.
        save.saveScreenTitle = Label("SelectTitle", save.transform, new Vector2(0f, 150f), "Select a game");
        save.saveDeleteTitle = Label("DeleteTitle", save.transform, new Vector2(0f, 150f), "Delete a game");
        save.saveFileButtons = new SaveFileUI.SaveFileUISlot[SaveManager.GetNumSlots()];
        for (int i = 0; i < save.saveFileButtons.Length; i++)
        {
            // A copy per pass is needed because the lambda would otherwise capture the single loop
            // variable; with three slots, every button would then call OnSlotSelected(3).
            int slot = i;
            // Slots are 180 units apart from x = -180: slot 0 at -180, slot 1 at 0, slot 2 at 180.
            Button button = Button("Slot" + i, save, new Vector2(-180f + 180f * i, 0f), () => save.OnSlotSelected(slot));
            save.saveFileButtons[i] = new SaveFileUI.SaveFileUISlot
            {
                button = button,
                gameCompletionText = Label("Completion", button.transform, new Vector2(0f, -40f), ""),
                characterImage = Ui("Kid", button.transform, new Vector2(0f, 20f), new Vector2(60f, 60f)).AddComponent<Image>(),
            };
        }
        save.deleteButton = Button("Delete", save, new Vector2(0f, -150f), save.OnDeleteButtonSelected);
        save.cancelDeleteButton = Button("Cancel", save, new Vector2(0f, -150f), save.OnCancelDeleteButtonSelected);
        save.boySprite = Art("boy");
        save.girlSprite = Art("girl");

        KidSelectUI kid = Screen<KidSelectUI>("KidSelectScreen", root);
        kid.boyButton = Button("Boy", kid, new Vector2(-120f, 0f), kid.OnBoySelected).transform;
        kid.girlButton = Button("Girl", kid, new Vector2(120f, 0f), kid.OnGirlSelected).transform;

        OptionsUI options = Screen<OptionsUI>("OptionsScreen", root);
        // The meters must be set before the sliders are built, since Slider reads
        // scribbleMeters[0] for each fill image.
        options.scribbleMeters = new[] { Art("scribbleMeter0"), Art("scribbleMeter1") };
        // The SFX slider sits 60 units above the music slider, which is on the centre line.
        options.sfxSlider = Slider("SFXSlider", options, 60f, options.SetSFXVolume);
        options.musicSlider = Slider("MusicSlider", options, 0f, options.SetMusicVolume);
        // Language and Credits are kept in no field; only their click actions tie them to the
        // screen.
        Button("Language", options, new Vector2(-120f, -100f), options.SelectLangauge);
        Button("Credits", options, new Vector2(120f, -100f), options.SelectCredits);

        LanguageUI language = Screen<LanguageUI>("LanguageScreen", root);
        // choices and names are parallel arrays, so index i pairs a button name with its handler;
        // the buttons step down 60 units from y = 120, putting English at 120 and Portuguese at
        // -120.
        UnityAction[] choices = { language.OnEnglishSelected, language.OnSpanishSelected, language.OnGermanSelected, language.OnFrenchSelected, language.OnPortugueseSelected };
        string[] names = { "English", "Spanish", "German", "French", "Portuguese" };
        for (int i = 0; i < names.Length; i++) Button(names[i], language, new Vector2(0f, 120f - 60f * i), choices[i]);

        CreditsUI credits = Screen<CreditsUI>("CreditsScreen", root);
        Label("CreditsText", credits.transform, Vector2.zero, "Credits");

        HandednessUI hand = Screen<HandednessUI>("HandednessScreen", root);
        hand.leftHandButton = Button("Left", hand, new Vector2(-120f, 0f), hand.OnLeftHandSelected).transform;
        hand.rightHandButton = Button("Right", hand, new Vector2(120f, 0f), hand.OnRightHandSelected).transform;

        // The tooltips and EventSystem are added last, after every screen exists.
        Scenes.ControllerUI();
    }

    /// <summary>
    /// Each screen is a full-size child of the root; the CanvasGroup is added before T, so it is
    /// already on the object when T's Awake runs.
    /// </summary>
    static T Screen<T>(string name, GameObject root) where T : MonoBehaviour
    {
        GameObject go = Ui(name, root.transform, Vector2.zero, new Vector2(600f, 400f));
        go.AddComponent<CanvasGroup>();
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Builds a 160 by 50 button whose label text is its name, the name Commands.Select looks up.
    /// </summary>
    static Button Button(string name, MonoBehaviour screen, Vector2 position, UnityAction onClick)
    {
        GameObject go = Ui(name, screen.transform, position, new Vector2(160f, 50f));
        Button button = go.AddComponent<Button>();
        button.targetGraphic = go.AddComponent<Image>();
        button.onClick.AddListener(onClick);
        // The outline is 10 units bigger each way and ignores raycasts, as does the label, so
        // clicks land on the button's own Image.
        Image outline = Ui("Outline", go.transform, Vector2.zero, new Vector2(170f, 60f)).AddComponent<Image>();
        outline.raycastTarget = false;
        go.AddComponent<UIBasicButton>().outline = outline;
        Label("Label", go.transform, Vector2.zero, name).raycastTarget = false;
        return button;
    }

    /// <summary>A slider with fill and handle, value changes to the screen's setter, pointer down/up to its selection.</summary>
    static Slider Slider(string name, OptionsUI options, float y, UnityAction onChanged)
    {
        GameObject go = Ui(name, options.transform, new Vector2(0f, y), new Vector2(300f, 30f));
        go.AddComponent<Image>();
        Slider slider = go.AddComponent<Slider>();
        // With a zero size delta, the fill's extent comes from the anchors the Slider sets from
        // its value.
        Image fill = Ui("Fill", go.transform, Vector2.zero, Vector2.zero).AddComponent<Image>();
        fill.sprite = options.scribbleMeters[0];
        slider.fillRect = fill.rectTransform;
        slider.handleRect = Ui("Handle", go.transform, Vector2.zero, new Vector2(30f, 30f)).AddComponent<Image>().rectTransform;
        // The new value is dropped because the screen's setter takes no arguments.
        slider.onValueChanged.AddListener(value => onChanged());
        EventTrigger trigger = go.AddComponent<EventTrigger>();
        // The lambdas capture slider, assigned above, so each one passes this slider to the
        // screen.
        Listen(trigger, EventTriggerType.PointerDown, () => options.StartSelection(slider));
        Listen(trigger, EventTriggerType.PointerUp, () => options.EndSelection(slider));
        return slider;
    }

    /// <summary>
    /// Wraps a parameterless action as an EventTrigger entry and discards the event data.
    /// </summary>
    static void Listen(EventTrigger trigger, EventTriggerType type, UnityAction action)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = type;
        entry.callback.AddListener(data => action());
        trigger.triggers.Add(entry);
    }

    static GameObject Ui(string name, Transform parent, Vector2 position, Vector2 size)
    {
        GameObject go = new GameObject(name);
        RectTransform rect = go.AddComponent<RectTransform>();
        // worldPositionStays false keeps the local values as given; keeping world values under the
        // 0.01-scaled root would give each child a compensating scale of 100.
        if (parent != null) rect.SetParent(parent, false);
        rect.sizeDelta = size;
        rect.localPosition = new Vector3(position.x, position.y, 0f);
        return go;
    }

    static Text Label(string name, Transform parent, Vector2 position, string text)
    {
        // Every label is 160 by 30, whatever its text.
        Text label = Ui(name, parent, position, new Vector2(160f, 30f)).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Sprite Art(string name)
    {
        // A 1 by 1 texture with a full rect and a centred pivot; only the name tells the sprites
        // apart.
        return Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0f, 0f, 1f, 1f), Vector2.one * 0.5f);
    }
}
