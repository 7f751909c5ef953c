using UnityEngine;

public class RandomizedAnimBehaviour : StateMachineBehaviour
{
    public string animationParameter;
    private int _animationParameterHash;
    public int randomAnimCount = 1;
    [Range(0.0f, 1.0f)]
    public float chanceOfRandomAnim = 0.5f;

    private void Awake()
    {
        //just hashing this avoids problems if we change the floats later
        _animationParameterHash = Animator.StringToHash(animationParameter);
    }

    /// <summary>
    /// Picks 0 for the base animation, or a variant from 1 to randomAnimCount. For example, with a
    /// chance of 0.5 and a count of 3, each variant has about a 1 in 6 chance.
    /// </summary>
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        //random value between 0 and 1. If its over chanceOfRandomAnim, we return 0 for a base-level animation
        //otherwise we return a random int for an extra random animation
        animator.SetInteger(_animationParameterHash, 
            Random.value <= chanceOfRandomAnim ? 
            Random.Range(1, randomAnimCount + 1) : 0);
    }
}
