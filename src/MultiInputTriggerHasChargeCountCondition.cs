/*
 * Reports met only while the sibling MultiInputTrigger's current charge equals targetChargeCount
 * exactly. RequireComponent guarantees that sibling exists for the lookup in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(MultiInputTrigger))]
public class MultiInputTriggerHasChargeCountCondition : Condition {

    public int targetChargeCount;
    private MultiInputTrigger _trigger;

    void Awake()
    {
        _trigger = GetComponent<MultiInputTrigger>();
    }

    public override bool IsMet()
    {
        return _trigger.GetCurrentCharge() == targetChargeCount;
    }
}
