/*
 * During state updates at horizontal speed 0.5 or more, rolls for the lose-balance trigger, then
 * blocks further rolls until a delayed call restores them.
 */
using DG.Tweening;
using UnityEngine;

public class LoseBalanceBehaviour : StateMachineBehaviour
{
    /// <summary>
    /// The roll happens every update, so the real rate per second grows with frame rate.
    /// </summary>
    private float _chanceToLoseBalance = 0.001f;
    public float loseBalanceCooldownTime = 4.0f;
    private bool _canLoseBalance = true;
    
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!_canLoseBalance)
            return;
        
        //lose balance is only valid when kid is moving
        if (animator.GetFloat(KidAnimHashIDs.hMovementSpeedFloat) < 0.5f)
            return;

        if (Random.value <= _chanceToLoseBalance)
        {
            animator.SetTrigger(KidAnimHashIDs.loseBalanceTrigger);
            _canLoseBalance = false;
            DOVirtual.DelayedCall(loseBalanceCooldownTime, SetCanLoseBalanceTrue);
        }
    }

    private void SetCanLoseBalanceTrue()
    {
        _canLoseBalance = true;
    }
}
