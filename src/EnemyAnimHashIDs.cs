/*
 * Caches Animator parameter hashes so lookups avoid string hashing each time; every field holds
 * its default until InitHashIDs runs, so that call must come before any use.
 */
using UnityEngine;

public static class EnemyAnimHashIDs{

    public static int speedFloat;
    public static int turnSpeedFloat;
    public static int attackTrigger;
    public static int attackingBool;
    public static int resetTrigger;
    
    public static void InitHashIDs(){
        speedFloat          = Animator.StringToHash("speedFloat");
        turnSpeedFloat      = Animator.StringToHash("turnSpeedFloat");
        attackTrigger       = Animator.StringToHash("attackTrigger");
        attackingBool       = Animator.StringToHash("attackingBool");
        resetTrigger        = Animator.StringToHash("resetTrigger");
    }
}
