/*
 * Runs a horizontal carousel of the world maps. One map is active and centred, at most one
 * neighbour is kept active behind it as a preview, and the rest are hidden. Touchpad events arrive
 * from the controller. While a touch is held, one coroutine drags the active map sideways with the
 * finger and another drives a scrub sound from finger speed. A recognised swipe or the
 * Next/Previous buttons start SwapMaps, and its _isTransitioning flag makes swipes, dragging and
 * scrub audio wait until the swap ends. Until SetAvailableMaps raises _highestAvailableMap above
 * 0, moving to a next map is blocked.
 */
using System.Collections;
using System.Collections.Generic;
using PrineVia;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using I2.Loc;

public class WorldMapController : MonoBehaviour
{
    /// <summary>
    /// Indexed by World value. Awake gives the first three entries Forest, Caves and Junkyard, and
    /// every lookup casts the enum to an index, so the array order must match the enum.
    /// </summary>
    public WorldMapMap[] maps;
    public enum World
    {
        Forest = 0,
        Caves = 1,
        Junkyard = 2
    }

    /// <summary>
    /// The centred map that is dragged and that receives raycasts once a swap is done.
    /// </summary>
    private WorldMapMap _activeMap;
    /// <summary>
    /// The map SwapMaps is bringing in; it becomes _activeMap when the swap finishes.
    /// </summary>
    private WorldMapMap _targetMap;
    private World _activeWorld;

    /// <summary>
    /// Handle to MapSwipeDetectionRoutine, kept so each new touch or swap can stop the previous
    /// drag loop before another starts.
    /// </summary>
    private Coroutine _touchRoutine;
    /// <summary>
    /// Finger travel along x since the touch started. It is zeroed while the pointer is off the map
    /// or inside the 0.15 dead zone.
    /// </summary>
    private float _touchPositionChange;
    private static int _index;
    private Tween _transitionTween;
    private bool _isTransitioning;

    /// <summary>
    /// Drag scale: the map's target x is -2 × touch change × this value, so a change of 0.3 gives x
    /// -42.
    /// </summary>
    private static float _maxPlayPosition = 70f;
    /// <summary>
    /// Off-centre x used during a swap; SwapMaps flips its sign by direction.
    /// </summary>
    private static float _hidePosition = 510f;
    /// <summary>
    /// z the incoming map dips to before it springs back to 0.
    /// </summary>
    private float _zPosChange = -50f;
    /// <summary>
    /// False previews the next map, true the previous one. It is cached so ChangeDirection rebuilds
    /// visibility only when the side flips.
    /// </summary>
    private bool _direction;
    private PlaySoundResult _mapScrubLoop;
    /// <summary>
    /// Set only by SetAvailableMaps; it caps GetNextMap and decides whether the next arrow shows.
    /// </summary>
    private int _highestAvailableMap;

    public WorldMapMap demoMap;

    public Image previousButton;
    public Image nextButton;

    /// <summary>
    /// The demo map is removed at runtime. Both arrows are hidden at once so they appear only after
    /// the first swap decides which are valid.
    /// </summary>
    void Awake()
    {
        if(demoMap != null)
            Destroy(demoMap.gameObject);

        maps[0].SetWorld(World.Forest);
        maps[1].SetWorld(World.Caves);
        maps[2].SetWorld(World.Junkyard);

        FadeImage(nextButton, false, true);
        FadeImage(previousButton, false, true);
    }

    /// <summary>
    /// Running tweens on the image are killed first so opposite fades don't fight. Non-instant
    /// fades scale their time by the alpha still to cover: fading in from 0.4 with the 0.25 s
    /// default takes 0.25 × 0.6 = 0.15 s, so a reversed fade keeps the same speed. Fade-in
    /// activates the object before tweening; fade-out deactivates it only on completion.
    /// </summary>
    public void FadeImage(Image image, bool fadeIn, bool instantly = false, float fadeTime = .25f)
    {
        image.DOKill();

        if (fadeIn)
        {
            if (instantly)
            {
                Color newColor = image.color;
                newColor.a = 1;
                image.color = newColor;
                image.gameObject.SetActive(true);
            }
            else
            {
                image.gameObject.SetActive(true);
                image.DOFade(1, fadeTime * (1 - image.color.a)).SetEase(Ease.Linear);
            }
        }
        else
        {
            if (instantly)
            {
                Color newColor = image.color;
                newColor.a = 0;
                image.color = newColor;
                image.gameObject.SetActive(false);
            }
            else
            {
                image.DOFade(0, fadeTime * image.color.a).SetEase(Ease.Linear).OnComplete(() =>
                {
                    image.gameObject.SetActive(false);
                });
            }
        }
    }

    /// <summary>
    /// Opens on the first map whose level order holds the last completed level, or else Forest. It
    /// swaps immediately, which skips the tweens that move _activeMap, still unset at this point.
    /// </summary>
    void Start()
    {
        bool foundWorld = false;

        for (int i = 0; i < maps.Length; i++)
        {
            if(maps[i].levelOrder.Contains(SessionManager.instance.GetSessionData().lastLevelCompleted))
            {
                SetActiveMap((World) i, true, .25f);
                foundWorld = true;
                break;
            }
        }

        if(!foundWorld)
            SetActiveMap(World.Forest, true, .25f);

        // Swipes are subscribed only between these enter and exit events, so they count only while
        // the pointer is over this object.
        EventTrigger trigger = gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry pointerEnter = new EventTrigger.Entry();
        pointerEnter.eventID = EventTriggerType.PointerEnter;
        pointerEnter.callback.AddListener((eventData) => { OnPointerEnter(); });
        trigger.triggers.Add(pointerEnter);

        EventTrigger.Entry pointerExit = new EventTrigger.Entry();
        pointerExit.eventID = EventTriggerType.PointerExit;
        pointerExit.callback.AddListener((eventData) => { OnPointerExit(); });
        trigger.triggers.Add(pointerExit);
    }

    private void OnEnable()
    {
        TBDaydreamController.instance.OnTouchDown += OnTouchDown;
        TBDaydreamController.instance.OnTouchUp += OnTouchUp;
    }

    private void OnDisable()
    {
        TBDaydreamController.instance.OnTouchDown -= OnTouchDown;
        TBDaydreamController.instance.OnTouchUp -= OnTouchUp;
        TBDaydreamController.instance.OnSwipe -= OnSwipe;
    }

    private bool _isHovering;
    private bool _isTouching;

    /// <summary>
    /// If the touch is already held when the pointer arrives, touch handling restarts so dragging
    /// and the scrub sound begin now.
    /// </summary>
    private void OnPointerEnter()
    {
        _isHovering = true;
        TBDaydreamController.instance.OnSwipe += OnSwipe;

        if (_isTouching)
            OnTouchDown();
    }

    /// <summary>
    /// The drag loop keeps running, but with the pointer away it forces the change to 0, so the map
    /// eases back to centre.
    /// </summary>
    private void OnPointerExit()
    {
        _isHovering = false;
        TBDaydreamController.instance.OnSwipe -= OnSwipe;

        if(_mapScrubLoop != null)
            _mapScrubLoop.ActingVariation.Stop();
    }

    /// <summary>
    /// Stops the drag loop so it can't move the outgoing map during the swap. Raycasts go off on
    /// every map, and SwapMaps turns them on again only for the new active map.
    /// </summary>
    public void SetActiveMap(World world, bool immediately = true, float duration = .25f)
    {
        if (_touchRoutine != null) StopCoroutine(_touchRoutine);

        ToggleRaycasters(false);
        StartCoroutine(SwapMaps(world, immediately, duration));
    }

    /// <summary>
    /// Worked case, Forest to Caves animated: targetPosition becomes -510, so Forest slides to x
    /// -510 while Caves goes to +510 (InCirc). Sort orders then swap so Caves draws in front, both
    /// tween toward centre with Caves at z -50, and Caves settles to z 0 with an OutBack overshoot.
    /// Each phase waits only on the tween kept in _transitionTween; its partner has the same
    /// duration.
    /// </summary>
    private IEnumerator SwapMaps(World world, bool immediately, float duration = .25f)
    {
        _isTransitioning = true;

        _targetMap = maps[(int)world];

        _targetMap.gameObject.SetActive(true);
        // The incoming map draws behind the active one until the middle of the swap.
        _targetMap.SetSortOrder(-1);
        float targetPosition = _hidePosition;
        if ((int)world > (int)_activeWorld)
            targetPosition *= -1;

        // Immediate swaps skip all three tween phases and only reorder, reassign and refresh the
        // arrows.
        if (!immediately)
        {
            MasterAudio.PlaySound3DFollowTransform("ui_map_switch", _activeMap.transform);

            _transitionTween = _activeMap.transform.DOLocalMove(new Vector3(targetPosition, 0, 0), duration).SetEase(Ease.InCirc);
            _targetMap.transform.DOLocalMove(new Vector3(-targetPosition, 0, 0), duration).SetEase(Ease.InCirc);
            yield return _transitionTween.WaitForCompletion();
        }

        if (_activeMap != null)
            _activeMap.SetSortOrder(-1);

        _targetMap.SetSortOrder(0);

        if (!immediately)
        {
            _transitionTween = _activeMap.transform.DOLocalMove(new Vector3(0, 0, 0), duration).SetEase(Ease.OutQuad);
            _targetMap.transform.DOLocalMove(new Vector3(0, 0, _zPosChange), duration).SetEase(Ease.OutQuad);
            yield return _transitionTween.WaitForCompletion();
        }

        // ChangeDirection is forced with false so the preview is rebuilt around the new map,
        // showing its next neighbour whatever the cached direction was.
        _activeMap = _targetMap;
        _activeWorld = world;

        ToggleRaycasters(true);
        ChangeDirection(false, true);

        if (!immediately)
        {
            _transitionTween = _targetMap.transform.DOLocalMove(new Vector3(0, 0, 0), duration).SetEase(Ease.OutBack);
            yield return _transitionTween.WaitForCompletion();
        }

        // The arrows refresh only after the last phase, so they reflect the new active world.
        _isTransitioning = false;
        FadeImage(nextButton, _activeWorld < (World)_highestAvailableMap);
        FadeImage(previousButton, _activeWorld > World.Forest);

        yield return null;
    }

    /// <summary>
    /// Each touch restarts the drag loop so the start position is read again. The scrub sound
    /// starts only while hovering.
    /// </summary>
    void OnTouchDown()
    {
        _isTouching = true;
        if (_touchRoutine != null) StopCoroutine(_touchRoutine);

        if (_isHovering)
            StartCoroutine(TouchSoundRoutine());

        _touchRoutine = StartCoroutine(MapSwipeDetectionRoutine());
    }

    /// <summary>
    /// The drag loop isn't simply stopped. It restarts through OnTouchDown, so the offset is
    /// measured afresh from the current touch position. During a swap this is skipped, because
    /// SetActiveMap has stopped the loop and SwapMaps owns the positions.
    /// </summary>
    void OnTouchUp()
    {
        _isTouching = false;

        if (_mapScrubLoop != null)
            _mapScrubLoop.ActingVariation.Stop();

        if (_isTransitioning)
            return;

        OnTouchDown();
    }

    /// <summary>
    /// Left moves to the next map and Right to the previous one; any other swipe is ignored.
    /// Nothing happens at either end of the range or while a swap runs.
    /// </summary>
    private void OnSwipe(TBTouchpadSwipe swipe)
    {
        if (_isTransitioning) return;

        World transitionToMap = _activeWorld;

        if(swipe == TBTouchpadSwipe.Left)
            transitionToMap = GetNextMap();
        else if(swipe == TBTouchpadSwipe.Right)
            transitionToMap = GetPreviousMap();
        else
            return;

        if (transitionToMap == _activeWorld)
            return;

        SetActiveMap(transitionToMap, false, .25f);
    }

    /// <summary>
    /// Buttons go through OnSwipe so they share its swap guard and range limits.
    /// </summary>
    public void NextMap()
    {
        OnSwipe(TBTouchpadSwipe.Left);
    }

    public void PreviousMap()
    {
        OnSwipe(TBTouchpadSwipe.Right);
    }

    /// <summary>
    /// Clamped by _highestAvailableMap: with it at 1 and Caves active, this returns Caves and
    /// OnSwipe does nothing.
    /// </summary>
    private World GetNextMap()
    {
        if (_activeWorld < (World)_highestAvailableMap)
        {
            return _activeWorld + 1;
        }

        return _activeWorld;
    }

    private World GetPreviousMap()
    {
        if (_activeWorld > World.Forest)
        {
            return _activeWorld - 1;
        }

        return _activeWorld;
    }

    /// <summary>
    /// Runs until StopCoroutine ends it. Each frame the target x is -2 × change × 70, with changes
    /// under 0.15 treated as 0. The position eases toward that target by deltaTime × 15, about 0.25
    /// of the gap per frame at 60 fps. An x above 0 previews the previous map; otherwise the next
    /// one is previewed.
    /// </summary>
    IEnumerator MapSwipeDetectionRoutine()
    {
        float touchStartPosition = TBDaydreamController.GetTouchPosition().x;
        float direction = _activeMap.transform.localPosition.x;
        var directionChanged = true;

        while (true)
        {
            // While a swap runs the loop idles without writing the position, so it doesn't fight
            // the swap tweens.
            if (_isTransitioning)
            {
                yield return null;
                continue;
            }

            if (!_isHovering)
                _touchPositionChange = 0;
            else
                _touchPositionChange = touchStartPosition - TBDaydreamController.GetTouchPosition().x;

            if (_activeMap.transform.localPosition.x > 0)
                ChangeDirection(true);
            else
                ChangeDirection(false);

            float absTouchPositionChange = Mathf.Abs(_touchPositionChange);

            if (absTouchPositionChange < .15f)
                _touchPositionChange = 0;

            _activeMap.transform.localPosition = Vector3.Lerp(_activeMap.transform.localPosition, new Vector3((-_touchPositionChange * 2) * _maxPlayPosition, 0, 0), Time.deltaTime * 15f);
            yield return null;
        }

        // ReSharper disable once FunctionNeverReturns
    }

    /// <summary>
    /// Each frame's x movement is added to a running value, which is then pulled toward 0 by
    /// deltaTime × 7. The filter cutoff is 44000 × that value, so 0.25 gives 11000 Hz, and a still
    /// finger lets it decay and muffle the loop. The routine ends when the touchpad button is
    /// released; OnTouchUp and OnPointerExit stop the sound itself.
    /// </summary>
    IEnumerator TouchSoundRoutine()
    {
        if (!TBDaydreamController.GetButton(TBAVRInputType.Touchpad))
            yield break;

        _mapScrubLoop = MasterAudio.PlaySound3DFollowTransform("ui_map_switch_loop", _activeMap.transform);

        float lastTouchPosition = TBDaydreamController.GetTouchPosition().x;
        float differenceThisFrame = 0;
        float touchPositionOverTime = 0;

        while (TBDaydreamController.GetButton(TBAVRInputType.Touchpad))
        {
            // During a swap the loop is muted rather than stopped, and its volume returns once
            // dragging resumes.
            if (_isTransitioning)
            {
                if (_mapScrubLoop != null)
                    _mapScrubLoop.ActingVariation.AdjustVolume(0);

                while (_isTransitioning && TBDaydreamController.GetButton(TBAVRInputType.Touchpad))
                    yield return null;
            }
            else
            {
                differenceThisFrame = Mathf.Abs(lastTouchPosition - TBDaydreamController.GetTouchPosition().x);
                lastTouchPosition = TBDaydreamController.GetTouchPosition().x;

                touchPositionOverTime = Mathf.Lerp(touchPositionOverTime + differenceThisFrame, 0, Time.deltaTime * 7f);

                if (_mapScrubLoop != null)
                {
                    _mapScrubLoop.ActingVariation.AdjustVolume(1);
                    _mapScrubLoop.ActingVariation.LowPassFilter.cutoffFrequency = 22000 * touchPositionOverTime * 2;
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// The preview map is activated at sort order -1 behind the active one. Every other map except
    /// the active one is deactivated at -2. With no neighbour on that side, all maps but the active
    /// one are hidden. The active map itself is never changed here.
    /// </summary>
    private void ChangeDirection(bool dir, bool forceUpdate = false)
    {
        if (!forceUpdate)
            if (_direction == dir)
                return;

        World previewMap;
        if (dir == false)
            previewMap = GetNextMap();
        else
            previewMap = GetPreviousMap();

        if(previewMap != _activeWorld)
        {
            for (int i = 0; i < maps.Length; i++)
            {
                if (i == (int)previewMap)
                {
                    maps[i].gameObject.SetActive(true);
                    maps[i].SetSortOrder(-1);
                }
                else if (i != (int)_activeWorld)
                {
                    maps[i].gameObject.SetActive(false);
                    maps[i].SetSortOrder(-2);
                }
            }
        }
        else
        {
            for (int i = 0; i < maps.Length; i++)
            {
                if(i != (int)_activeWorld)
                    maps[i].gameObject.SetActive(false);
            }
        }


        _direction = dir;
    }

    /// <summary>
    /// Off applies to every map, but on applies only to the active map, so only it takes pointer
    /// input.
    /// </summary>
    private void ToggleRaycasters(bool on)
    {
        if (on == true)
            _activeMap.SetRaycast(on);
        else
            foreach (var map in maps)
            {
                map.SetRaycast(false);
            }
    }

    /// <summary>
    /// Scans maps in order and stops at the first one with an empty level order. The value becomes
    /// the last index whose first level button is unlocked: unlocked, unlocked, locked gives 1. If
    /// none is unlocked, the previous value stays.
    /// </summary>
    public void SetAvailableMaps()
    {
        for (int i = 0; i < maps.Length; i++)
        {
            if (maps[i].levelOrder.Count == 0)
                break;

            var firstButtonOnMap = maps[i].GetButton(maps[i].levelOrder[0]);

            if(!firstButtonOnMap.IsLocked())
                _highestAvailableMap = i;
        }

        FadeImage(nextButton, _activeWorld < (World)_highestAvailableMap);
        FadeImage(previousButton, _activeWorld > World.Forest);
    }

    /// <summary>
    /// Lets other components hold input while a swap runs.
    /// </summary>
    public bool IsTransitioning()
    {
        return _isTransitioning;
    }

    public World GetActiveMapWorld()
    {
        return _activeWorld;
    }
}
