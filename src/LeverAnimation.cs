/*
 * Plays a lever's Animation clips for KidLever and lets a clip be readied at its start and resumed
 * later. Activate reports the activation moment back to the lever.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class LeverAnimation : MonoBehaviour
{
    internal KidLever lever;

    Animation _animation
    {
        get
        {
            if (!__animation)
            {
                __animation = GetComponent<Animation>();
            }
            return __animation;
        }
    }
    Animation __animation;

    /// <summary>
    /// Null means nothing is readied; an empty string readies the default clip.
    /// </summary>
    string _readiedClip;

    public void Play(string clip)
    {
        if (string.IsNullOrEmpty(clip))
        {
            _animation.Play();
        }
        else
        {
            _animation.Play(clip);
        }

        _readiedClip = null;
    }
    public void Ready(string clip)
    {
        _readiedClip = clip;
        _animation.Stop();
        // Stops every clip and rewinds the chosen one so Resume starts it from the beginning.
        _animation.Rewind(clip);
    }
    public void Resume()
    {
        if (_readiedClip == null)
        {
            return;
        }

        // A blank readied clip plays the default clip, as Play does.
        Play(_readiedClip);
        _readiedClip = null;
    }

    public void Activate()
    {
        lever.ActivationDone();
        _readiedClip = null;
    }
}
