using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One world's page of the world map. SetWorld gives each of its level buttons that level's save
/// record from the session, its number ("world-level") and its name term, after unlocking every level
/// whose predecessor in play order is complete; then the controller recounts the reachable maps.
/// The map's Canvas sorts it against the other maps and its GraphicRaycaster gates pointer hits.
/// </summary>
public class WorldMapMap : MonoBehaviour
{
    /// <summary>
    /// This world's levels in play order; the first one gates entry to the world.
    /// </summary>
    public List<SceneLookup.ImaginaryFriendScene> levelOrder = new List<SceneLookup.ImaginaryFriendScene>();

    private WorldMapController.World _world;
    private WorldMapLevelButton[] _buttons;

    public void SetWorld(WorldMapController.World world)
    {
        _world = world;
        SetupLevelButtons();
        FindObjectOfType<WorldMapController>().SetAvailableMaps();
    }

    /// <summary>
    /// May run before this map's SetWorld (the controller asks every map for its first button), and
    /// runs again there with the right world number.
    /// </summary>
    private void SetupLevelButtons()
    {
        List<SceneLookup.SceneSaveData> levels = SessionManager.instance.GetSessionData().sceneSaveDataList;

        for (int i = 1; i < levels.Count; i++)
        {
            if (levels[i].isLocked && levels[i - 1].isComplete)
                SessionManager.instance.SetLevelUnlocked(levels[i].scene);
        }

        _buttons = GetComponentsInChildren<WorldMapLevelButton>(true);
        foreach (WorldMapLevelButton button in _buttons)
        {
            SceneLookup.SceneSaveData data = levels.Find(level => level.scene == button.targetScene);
            if (data == null)
            {
                Debug.LogWarning("No save data for " + button.targetScene + " on map " + gameObject.name, gameObject);
                continue;
            }
            string id = ((int)_world + 1) + "-" + (levelOrder.IndexOf(button.targetScene) + 1);
            button.SetLevelButtonData(data, id, data.sceneNameToken);
        }
    }

    public WorldMapLevelButton GetButton(SceneLookup.ImaginaryFriendScene scene)
    {
        if (_buttons == null)
            SetupLevelButtons();

        foreach (WorldMapLevelButton button in _buttons)
        {
            if (button.targetScene == scene)
                return button;
        }
        return null;
    }

    /// <summary>
    /// 0 is the map in front, -1 the preview behind it, -2 a hidden map.
    /// </summary>
    public void SetSortOrder(int order)
    {
        Canvas canvas = GetComponent<Canvas>();
        canvas.overrideSorting = true;
        canvas.sortingOrder = order;
    }

    public void SetRaycast(bool on)
    {
        GraphicRaycaster raycaster = GetComponent<GraphicRaycaster>();
        if (raycaster != null)
            raycaster.enabled = on;

        foreach (WorldMapLevelButton button in _buttons)
            button.SetCanBeSelected(on);
    }
}
