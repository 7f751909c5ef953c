using UnityEngine;

/// <summary>
/// The power a grab costs. Nothing refills it, so it is unlimited unless a scene sets a finite amount.
/// Made on first use when the scene has none.
/// </summary>
public class ImaginationPower : MonoBehaviour
{
    private static ImaginationPower _instance;
    public static ImaginationPower instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ImaginationPower>();
                if (_instance == null)
                {
                    _instance = new GameObject("ImaginationPower").AddComponent<ImaginationPower>();
                }
            }
            return _instance;
        }
    }

    public bool unlimited = true;
    public int power = 0;

    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Takes n power if there is that much; false refuses the action.
    /// </summary>
    public bool SubtractPower(int n)
    {
        if (unlimited)
        {
            return true;
        }
        if (power < n)
        {
            return false;
        }
        power -= n;
        return true;
    }
}
