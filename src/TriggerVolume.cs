using UnityEngine;

/// <summary>
/// A trigger collider that fires its event when something (optionally with a given tag) enters,
/// then turns itself off until re-activated.
/// </summary>
[RequireComponent(typeof(Collider))]
public class TriggerVolume : MonoBehaviour
{
    [Tooltip("Leave blank to react to anything.")]
    public string requiredTag = "";
    public bool deactivateOnEnter = true;
    public ObjectEvent OnEnter;

    void OnTriggerEnter(Collider other)
    {
        if (!string.IsNullOrEmpty(requiredTag) && !other.CompareTag(requiredTag))
        {
            return;
        }

        if (OnEnter != null)
        {
            OnEnter.Invoke();
        }

        if (deactivateOnEnter)
        {
            gameObject.SetActive(false);
        }
    }
}
