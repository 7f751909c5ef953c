using UnityEngine;

/// <summary>
/// Measures how far an object is toward its targets (0..1 each). IsSatisfied is the goal check: it
/// re-measures, raises OnProgressUpdated (which drives ConnectedObjects) and tells whether the first
/// target is reached. Subclasses measure in CalculateProgress.
/// </summary>
public class Goal : MonoBehaviour
{
    public delegate void ProgressEvent(Goal g, float progress);
    public ProgressEvent OnProgressUpdated;

    protected float[] _progress = new float[1];
    private PlayerInteractiveObject _InteractiveObject;

    protected virtual void Awake()
    {
        _InteractiveObject = GetComponent<PlayerInteractiveObject>();
    }

    public virtual bool IsSatisfied()
    {
        for (int i = 0; i < _progress.Length; i++)
        {
            _progress[i] = Mathf.Clamp01(CalculateProgress(i));
        }

        RaiseProgressUpdated();
        return _progress[0] >= 0.999f;
    }

    /// <summary>
    /// Progress toward target index; the base goal keeps whatever was last set.
    /// </summary>
    protected virtual float CalculateProgress(int index)
    {
        return _progress[index];
    }

    public float GetProgress(int index)
    {
        if (index < 0 || index >= _progress.Length)
        {
            return 0f;
        }
        return _progress[index];
    }

    public virtual void OverrideProgress(float progress)
    {
        for (int i = 0; i < _progress.Length; i++)
        {
            _progress[i] = progress;
        }
        RaiseProgressUpdated();
    }

    protected void SetTargetCount(int count)
    {
        if (_progress.Length != Mathf.Max(1, count))
        {
            _progress = new float[Mathf.Max(1, count)];
        }
    }

    protected void RaiseProgressUpdated()
    {
        if (OnProgressUpdated != null)
        {
            OnProgressUpdated(this, _progress[0]);
        }
    }

    public PlayerInteractiveObject GetInteractiveObject()
    {
        if (_InteractiveObject == null)
        {
            _InteractiveObject = GetComponent<PlayerInteractiveObject>();
        }
        return _InteractiveObject;
    }
}
