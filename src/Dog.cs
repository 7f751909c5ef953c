/*
 * Singleton dog that reacts to nearby slingshot hits through an animator trigger and plays
 * numbered kid-interaction states after turning to face the kid. It can also save its current
 * base-layer state and later cross-fade back to it, and it holds a lever reference for other code
 * to read.
 */
using UnityEngine;


using DG.Tweening;
using DarkTonic.MasterAudio;

public class Dog : MonoBehaviour {

    public static Dog instance;

    public NPCController dogController;

    int _slingshotReactionHash = -1;
    int _resumeAnimationHash;

    KidLever _targetLever;

    void Awake() {
        instance = this;
        dogController = GetComponent<NPCController>();
        _slingshotReactionHash = Animator.StringToHash("hitWithSlingshotTrigger");
    }

    public void OnSlingshotHitNearby() {
        GetComponentInChildren<Animator>().SetTrigger(_slingshotReactionHash);
    }

    public void SetTargetLever(KidLever lever) { _targetLever = lever; }
    public KidLever GetTargetLever() { return _targetLever; }

    public void SaveAnimationState() {
        // Stores the short name hash of layer 0's current state for ResumeAnimationState.
        _resumeAnimationHash = GetComponent<NPCController>().animator.GetCurrentAnimatorStateInfo (0).shortNameHash;
    }

    public void ResumeAnimationState() {
        // A hash of 0 is treated as nothing saved, so resuming before any save does nothing.
        if(_resumeAnimationHash != 0) 
            GetComponent<NPCController>().animator.CrossFade(_resumeAnimationHash, 1.5f);
    }

    public void PlayKidInteraction(int index) {

        dogController.TurnToFaceKid();

        // Only indices 1 to 4 start an animation; any other value just turns the dog toward the
        // kid.
        switch(index) {
            case 1:
                dogController.animator.CrossFade("KidInteraction 1", 0f);
                break;
            case 2:
                dogController.animator.CrossFade("KidInteraction 2", 0f);
                break;
            case 3:
                dogController.animator.CrossFade("KidInteraction 3", 0f);
                break;
            case 4:
                dogController.animator.CrossFade("KidInteraction 4", 0f);
                break;
        }
    }
}
