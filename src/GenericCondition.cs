/*
 * Stores a boolean that other code sets directly, and reports it or its inverse as the condition.
 */
using UnityEngine;

public class GenericCondition : Condition {

    public bool startingValue;
    /// <summary>
    /// Flips only what IsMet returns. The stored value set by SetTrue, SetFalse or SetValue is
    /// unchanged.
    /// </summary>
    public bool returnInverse;
    private bool _value;

    void Awake()
    {
        _value = startingValue;
    }

    public override bool IsMet()
    {
        if (returnInverse) {
            return !_value;
        }
        return _value;
    }

    public void SetTrue()
    {
        _value = true;
    }

    public void SetFalse()
    {
        _value = false;
    }

    public void SetValue(bool val)
    {
        _value = val;
    }
}
