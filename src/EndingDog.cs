/*
 * Cross-fades the dog into its eating state over 0.1 seconds each time it is enabled.
 */
using UnityEngine;

public class EndingDog : MonoBehaviour {

    Animator _Animator;
    int _stateHash;

    void Awake() {
        _Animator = GetComponentInChildren<Animator>();
        _stateHash = Animator.StringToHash("Eating Trash");
    }

    void OnEnable() {
        _Animator.CrossFade (_stateHash, 0.1f);
    }
}
