// Stands in for the scene files: builds each scene's objects and wires their fields as the
// inspector would, when the game loads the scene.
using PrineVia;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

public static class Scenes
{
    public const string FirstScene = "menu";

    public static void Install()
    {
        Engine.BuildScene = Build;
    }

    public static void LoadFirstScene()
    {
        SceneManager.LoadScene(FirstScene);
        Engine.Step(Program.FrameTime);
    }

    /// <summary>Builds the menu and the world map; a level's scene is not built here and loads empty.</summary>
    public static void Build(string scene)
    {
        switch (scene)
        {
            case FirstScene: CameraRig(); MasterAudioObject(); MenuScene.Build(); break;
            case "WorldMap": CameraRig(); MasterAudioObject(); WorldMapScene.Build(); break;
        }
    }

    /// <summary>The camera rig every scene carries; its TBCameraRig brings up TBManagers.</summary>
    public static TBCameraRig CameraRig()
    {
        GameObject rig = new GameObject("TBCameraRig");
        GameObject eye = new GameObject("CenterEyeAnchor");
        eye.tag = "MainCamera";
        eye.transform.SetParent(rig.transform, false);
        eye.AddComponent<Camera>();
        return rig.AddComponent<TBCameraRig>();
    }

    /// <summary>The controller's button tooltips and the UI event system with the pointer's cursor,
    /// as the menu's and the world map's scene files hold them.</summary>
    public static void ControllerUI()
    {
        GameObject tooltips = new GameObject("DaydreamUIController");
        DaydreamUIController daydream = tooltips.AddComponent<DaydreamUIController>();
        daydream.clickButtonTooltip = Tooltip("ClickButtonTooltip", tooltips.transform, "Select");
        daydream.appButtonTooltip = Tooltip("AppButtonTooltip", tooltips.transform, "Back");
        daydream.controllerRenderer = tooltips.AddComponent<MeshRenderer>();
        daydream.defaultMaterial = new Material(Shader.Find("Standard"));
        daydream.pauseMenuMaterial = new Material(Shader.Find("Standard"));
        daydream.controllerRenderer.sharedMaterial = daydream.defaultMaterial;

        GameObject events = new GameObject("EventSystem");
        events.AddComponent<UnityEngine.EventSystems.EventSystem>();
        events.AddComponent<TBUGUIInput>();
    }

    static UnityEngine.UI.Text Tooltip(string name, Transform parent, string text)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        UnityEngine.UI.Text label = go.AddComponent<UnityEngine.UI.Text>();
        label.text = text;
        return label;
    }

    public static DarkTonic.MasterAudio.MasterAudio MasterAudioObject()
    {
        return new GameObject("MasterAudio").AddComponent<DarkTonic.MasterAudio.MasterAudio>();
    }
}
