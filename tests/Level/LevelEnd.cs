// Stands in for the level-end part of a level's scene file: the trigger zone at the far end of the level (the back
// of camera zone B) with the point the kid walks off to, and the level's story panels, one per kid type.
using UnityEngine;

public static class LevelEnd
{
    public static readonly Vector3 Position = new Vector3(40f, 1f, 20f);

    public static void Build()
    {
        GameObject end = new GameObject("LevelEndTrigger");
        end.transform.position = Position;
        BoxCollider zone = end.AddComponent<BoxCollider>();
        zone.isTrigger = true;
        zone.size = new Vector3(4f, 2f, 2f);
        GameObject exit = new GameObject("ExitPoint");
        exit.transform.SetParent(end.transform, false);
        exit.transform.localPosition = new Vector3(0f, -1f, 3f);
        end.AddComponent<LevelEndTrigger>().exitPoint = exit.transform;

        GameObject panels = new GameObject("StoryPanels");
        foreach (KidType kid in new[] { KidType.Boy, KidType.Girl })
        {
            GameObject panel = new GameObject("StoryPanel_" + kid);
            panel.transform.SetParent(panels.transform, false);
            panel.AddComponent<StoryPanelKidSelector>().kidType = kid;
        }
    }
}
