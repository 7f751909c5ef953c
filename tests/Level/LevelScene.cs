// The tests' part of a level's scene file (Forest01 and the other levels; the host leaves levels
// empty): one small playable level that every level scene gets, wired as the inspector would.
// Each area of the game adds its objects in a part of its own.
public static partial class LevelScene
{
    public static void Build(string scene)
    {
        Scenes.CameraRig();
        Scenes.MasterAudioObject();
        BuildCore(scene);
        BuildCamera();
        BuildGrabObjects();
        BuildKidObjects();
        BuildJunkyard();
        BuildNPCs();
        BuildSequences();
        BuildItems();
        BuildSceneHelpers();
        LevelEnd.Build();
        LevelKidAnim.Build();
    }

    static partial void BuildCore(string scene);
    static partial void BuildCamera();
    static partial void BuildGrabObjects();
    static partial void BuildKidObjects();
    static partial void BuildJunkyard();
    static partial void BuildNPCs();
    static partial void BuildSequences();
    static partial void BuildItems();
    static partial void BuildSceneHelpers();
}
