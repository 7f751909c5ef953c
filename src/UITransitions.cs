using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Menu transitions, run as coroutines by the caller on unscaled time (they also play while paused).
/// In-transitions switch the object on, out-transitions switch it off the frame after they end.
/// A CanvasGroup on the object fades with a slide; a fade drives the CanvasGroup, or else the
/// object's graphics. Each transform's rest position and scale are remembered the first time it is
/// seen, so repeated transitions do not drift.
/// </summary>
public static class UITransitions
{
    public enum SlideDirection
    {
        Up,
        Down
    }

    private static float _fadeDuration = 0.5f;
    private static float _buttonSelectDuration = 0.2f;
    private static float _buttonHoverDuration = 0.15f;

    private static Dictionary<Transform, Vector3> _homePositions = new Dictionary<Transform, Vector3>();
    private static Dictionary<Transform, Vector3> _homeScales = new Dictionary<Transform, Vector3>();

    private static Vector3 HomePosition(Transform t)
    {
        if (!_homePositions.ContainsKey(t))
            _homePositions[t] = t.localPosition;
        return _homePositions[t];
    }

    private static Vector3 HomeScale(Transform t)
    {
        if (!_homeScales.ContainsKey(t))
            _homeScales[t] = t.localScale;
        return _homeScales[t];
    }

    /// <summary>
    /// Half the object's own height (in its parent's units) for a rect, else a tenth of a unit.
    /// </summary>
    private static Vector3 SlideOffset(Transform t, SlideDirection direction)
    {
        RectTransform rect = t as RectTransform;
        float distance = rect != null ? rect.rect.height * 0.5f * Mathf.Abs(t.localScale.y) : 0.1f;
        return (direction == SlideDirection.Up ? Vector3.up : Vector3.down) * distance;
    }

    private static float EaseOut(float k)
    {
        return 1f - (1f - k) * (1f - k);
    }

    /// <summary>
    /// Runs step(0..1) over duration seconds of unscaled time, starting this frame.
    /// </summary>
    private static IEnumerator Animate(float duration, System.Action<float> step)
    {
        float elapsed = 0f;
        step(0f);
        while (elapsed < duration)
        {
            yield return null;
            elapsed += Time.unscaledDeltaTime;
            step(Mathf.Clamp01(elapsed / duration));
        }
    }

    /// <summary>
    /// Slides in from the side opposite direction, moving in that direction to its rest position.
    /// </summary>
    public static IEnumerator SlideInObject(Transform t, SlideDirection direction, float duration)
    {
        Vector3 home = HomePosition(t);
        Vector3 start = home - SlideOffset(t, direction);
        CanvasGroup group = t.GetComponent<CanvasGroup>();

        t.gameObject.SetActive(true);
        yield return Animate(duration, k =>
        {
            t.localPosition = Vector3.Lerp(start, home, EaseOut(k));
            if (group != null) group.alpha = k;
        });
    }

    /// <summary>
    /// Slides from its rest position in direction, then switches the object off and puts it back at
    /// rest, fully opaque.
    /// </summary>
    public static IEnumerator SlideOutObject(Transform t, SlideDirection direction, float duration)
    {
        Vector3 home = HomePosition(t);
        Vector3 end = home + SlideOffset(t, direction);
        CanvasGroup group = t.GetComponent<CanvasGroup>();

        yield return Animate(duration, k =>
        {
            t.localPosition = Vector3.Lerp(home, end, k * k);
            if (group != null) group.alpha = 1f - k;
        });

        // One more frame, so a caller sliding out its own object can finish its frame first.
        yield return null;
        t.gameObject.SetActive(false);
        t.localPosition = home;
        if (group != null) group.alpha = 1f;
    }

    public static IEnumerator FadeInObject(Transform t)
    {
        t.gameObject.SetActive(true);
        yield return Fade(t, 0f, 1f);
    }

    /// <summary>
    /// Fades out, then switches the object off and restores its alpha, so showing it again by
    /// SetActive alone shows it opaque.
    /// </summary>
    public static IEnumerator FadeOutObject(Transform t)
    {
        yield return Fade(t, 1f, 0f);
        yield return null;
        t.gameObject.SetActive(false);
        SetAlpha(t, 1f);
    }

    private static IEnumerator Fade(Transform t, float from, float to)
    {
        return Animate(_fadeDuration, k => SetAlpha(t, Mathf.Lerp(from, to, k)));
    }

    private static void SetAlpha(Transform t, float alpha)
    {
        CanvasGroup group = t.GetComponent<CanvasGroup>();
        if (group != null)
        {
            group.alpha = alpha;
            return;
        }

        foreach (UnityEngine.UI.Graphic graphic in t.GetComponentsInChildren<UnityEngine.UI.Graphic>(true))
        {
            Color color = graphic.color;
            color.a = alpha;
            graphic.color = color;
        }
    }

    /// <summary>
    /// A short press: shrinks to 90% and springs back to the rest scale. The object stays on.
    /// </summary>
    public static IEnumerator OnButtonSelected(Transform t)
    {
        yield return Pulse(t, 0.9f, _buttonSelectDuration);
    }

    /// <summary>
    /// A small hover pop: grows to 110% and back to the rest scale.
    /// </summary>
    public static IEnumerator OnButtonHoverEnter(Transform t)
    {
        yield return Pulse(t, 1.1f, _buttonHoverDuration);
    }

    private static IEnumerator Pulse(Transform t, float factor, float duration)
    {
        Vector3 home = HomeScale(t);
        return Animate(duration, k => t.localScale = home * Mathf.Lerp(1f, factor, 1f - Mathf.Abs(2f * k - 1f)));
    }
}
