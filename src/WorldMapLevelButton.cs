/*
 * Drives one level node on the world map. Hovering asks the shared WorldMapLevelInfo panel to show
 * or hide this level and plays hover cues. A click flashes red when the level is locked, or
 * otherwise loads the level's scene. Save data, ID and display name come from SetLevelButtonData,
 * which must run before click or lock queries. Only IsLocked tolerates missing data, treating it
 * as locked.
 */
using PrineVia;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class WorldMapLevelButton : MonoBehaviour
{
    public SceneLookup.ImaginaryFriendScene targetScene;
    public Transform levelButtonSprite;

    private SceneLookup.SceneSaveData _sceneSaveData;

    private Image _backgroundImage;

    private string _levelID;
    private string _sceneDisplayName;
    private Image _levelButtonIcon;

    private PlaySoundResult _hoverSound;

    void Awake()
    {
        // Vector4.zero converts to a fully transparent colour, so the background acts as the hit
        // area and only shows during the locked-click flash.
        _backgroundImage = gameObject.GetComponent<Image>();
        _backgroundImage.color = Vector4.zero;

        // The icon is a new copy of the sprite prefab placed under this button, with its scale
        // forced to one after parenting.
        _levelButtonIcon = Instantiate(levelButtonSprite).GetComponent<Image>();
        _levelButtonIcon.transform.MakeZeroedChildOf(transform);
        _levelButtonIcon.transform.localScale = Vector3.one;

        SetPointerEvents();
    }

    void SetPointerEvents()
    {
        EventTrigger trigger = gameObject.AddComponent<EventTrigger>();

        EventTrigger.Entry pointerClick = new EventTrigger.Entry();
        pointerClick.eventID = EventTriggerType.PointerClick;
        pointerClick.callback.AddListener((eventData) => { OnClick(); });
        trigger.triggers.Add(pointerClick);

        EventTrigger.Entry pointerEnter = new EventTrigger.Entry();
        pointerEnter.eventID = EventTriggerType.PointerEnter;
        pointerEnter.callback.AddListener((eventData) => { OnPointerEnter(); });
        trigger.triggers.Add(pointerEnter);

        EventTrigger.Entry pointerExit = new EventTrigger.Entry();
        pointerExit.eventID = EventTriggerType.PointerExit;
        pointerExit.callback.AddListener((eventData) => { OnPointerExit(); });
        trigger.triggers.Add(pointerExit);
    }

    void OnPointerEnter()
    {
        WorldMapLevelInfo.instance.SetTarget(this);

        // The previous hover cue fades over 0.1 s so enter and exit sounds don't stack when the
        // pointer crosses quickly.
        if (_hoverSound != null)
            _hoverSound.ActingVariation.FadeOutNow(.1f);

        _hoverSound = MasterAudio.PlaySound3DAtTransform("ui_map_hover", transform);
    }

    void OnPointerExit()
    {
        WorldMapLevelInfo.instance.RemoveTarget(this);

        if (_hoverSound != null)
            _hoverSound.ActingVariation.FadeOutNow(.1f);

        _hoverSound = MasterAudio.PlaySound3DAtTransform("ui_map_hover_exit", transform);
    }

    public void SetLevelButtonData(SceneLookup.SceneSaveData data, string levelID, string displayName)
    {
        _levelID = levelID;
        _sceneSaveData = data;
        _sceneDisplayName = displayName;
    }

    public void OnClick()
    {
        if (_sceneSaveData.isLocked)
        {
            // Kill first so repeated clicks restart the flash from the current colour.
            DOTween.Kill(_backgroundImage);
            // Two yoyo loops go to red and back over 0.4 s in total.
            _backgroundImage.DOColor(Color.red, .2f).SetLoops(2, LoopType.Yoyo);
        }
        else
        {
            MasterAudio.PlaySound3DAtTransform("ui_map_select", transform);
            // The scene file name is looked up from the saved scene value.
            TBManagers.instance.SceneManager.ChangeScene(SceneLookup.GetSceneFilename(_sceneSaveData.scene), .5f);
        }
    }

    /// <summary>
    /// With raycasts off the background isn't hit, so it gets no enter, exit or click events.
    /// </summary>
    public void SetCanBeSelected(bool selectable)
    {
        _backgroundImage.raycastTarget = selectable;
    }

    public string GetID()
    {
        return _levelID;
    }

    public bool IsLocked()
    {
        if (_sceneSaveData == null)
        {
            Debug.LogWarning("Save data is null for button " + gameObject.name, gameObject);
            return true;
        }

        return _sceneSaveData.isLocked;
    }

    public void ForceUnlock()
    {
        _sceneSaveData.isLocked = false;
    }

    public Image GetSprite()
    {
        return _levelButtonIcon;
    }

    public bool HasUnlockedTreasure()
    {
        return _sceneSaveData.treasureCollected;
    }

    public string GetSceneDisplayName() { return _sceneDisplayName; }
}
