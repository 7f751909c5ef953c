/*
 * Reports met only when every listed action group's completion state matches its expected flag. An
 * empty list counts as met.
 */
using UnityEngine;
using System;

public class ActionGroupsCompleteCondition : Condition {

    public ActionGroupCompletionDef[] actionGroups;
    private bool _met;

    public override bool IsMet()
    {
        _met = true;
        for (int i = 0; i < actionGroups.Length; i++) {
            _met &= actionGroups[i].ConditionMet();
        }
        return _met;
    }

    [Serializable]
    public class ActionGroupCompletionDef
    {
        public ScriptedActionGroup actionGroup;
        public bool complete = true;

        public bool ConditionMet()
        {
            // With complete set to false, this entry requires its group to still be incomplete.
            return actionGroup.IsComplete() == complete;
        }
    }
}
