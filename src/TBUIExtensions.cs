using System.Collections;
using UnityEngine;

/// <summary>
/// UI helpers that keep running while the game is paused (Time.timeScale 0).
/// </summary>
public static class TBUIExtensions
{
    /// <summary>
    /// Waits the given seconds of unscaled time.
    /// </summary>
    public static IEnumerator WaitForRealSeconds(float seconds)
    {
        float elapsed = 0f;
        while (elapsed < seconds)
        {
            yield return null;
            elapsed += Time.unscaledDeltaTime;
        }
    }
}
