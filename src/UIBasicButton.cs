/*
 * Gives a UI button hover feedback. Awake wires pointer enter and exit events to OnHoverEnter and
 * OnHoverExit and optionally applies the shared UIColors palette to the Button. Hovering plays a
 * scale transition and, when an outline image is assigned, fades the outline to white and starts a
 * loop that mirrors it. Leaving fades the outline back to navy and stops that loop.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class UIBasicButton : MonoBehaviour {

	public Image outline;
    private Coroutine _outlineRoutine;
    private bool _hovered = false;
    public bool useDefaultColors = true;

    private void Awake() {
        // Adds the EventTrigger at runtime, so no trigger has to be set up in the inspector.
        EventTrigger trigger = gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerEnter;
        entry.callback.AddListener((eventData) => { OnHoverEnter(); });
        trigger.triggers.Add(entry);
        entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerExit;
        entry.callback.AddListener((eventData) => { OnHoverExit(); });
        trigger.triggers.Add(entry);

        if(useDefaultColors) {
            // Requires a Button on the same GameObject whenever useDefaultColors is true.
            Button button = GetComponent<Button>();
            ColorBlock colors;
            colors = ColorBlock.defaultColorBlock;
            colors.normalColor = UIColors.buttonBG;
            colors.pressedColor = UIColors.buttonPress;
            colors.highlightedColor = UIColors.buttonHover;
            colors.colorMultiplier = 1.0f;
            colors.fadeDuration = 0.1f;
            button.colors = colors;
        }
    }

    public void OnHoverEnter() {
        StartCoroutine(UITransitions.OnButtonHoverEnter(this.transform));

        if (outline != null) {
            _hovered = true;
			// Stops any previous loop before starting another, so repeated enters never run two
			// mirroring loops at once.
			if(_outlineRoutine != null) {
                StopCoroutine(_outlineRoutine);
            }
            _outlineRoutine = StartCoroutine(OutlineAnimationRoutine());
            // DOKill cancels an in-flight fade so the old tween cannot override the new one;
            // SetUpdate(true) runs the tween on unscaled time, so it still plays while timeScale
            // is 0.
            outline.DOKill();
            outline.DOColor(Color.white, 0.1f).SetUpdate(true);
        }
    }

    public void OnHoverExit() {
        if (outline != null) {
            _hovered = false;
            outline.DOKill();
            outline.DOColor(UIColors.navyOutline, 0.1f).SetUpdate(true);
            StopCoroutine(_outlineRoutine);
        }
    }

    /// <summary>
    /// Real-time waits keep it running while timeScale is 0; every 0.2 s it negates x, then y, so
    /// (1,1) goes (-1,1), (-1,-1), (1,-1), (1,1), a 0.8 s cycle. _hovered is checked only at the
    /// top of a pass, so exit relies on StopCoroutine, and the scale stays wherever it stopped.
    /// </summary>
    private IEnumerator OutlineAnimationRoutine() {
        while(_hovered) {
            Vector3 localScale = outline.transform.localScale;
            yield return StartCoroutine(TBUIExtensions.WaitForRealSeconds(0.2f));
            localScale.x *= -1.0f;
            outline.transform.localScale = localScale;

            yield return StartCoroutine(TBUIExtensions.WaitForRealSeconds(0.2f));
            localScale.y *= -1.0f;
            outline.transform.localScale = localScale;
        }
        yield return null;
    }

}
