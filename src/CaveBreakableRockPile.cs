/*
 * Awake caches the Animator, and Break fires its "breakTrigger" trigger to play the rock pile's
 * break animation.
 */
using UnityEngine;

    public class CaveBreakableRockPile : MonoBehaviour
    {
        Animator _animator;

        void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        public void Break()
        {
            _animator.SetTrigger("breakTrigger");
        }
    }
