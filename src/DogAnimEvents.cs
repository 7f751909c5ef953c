/*
 * Turns animation events on the dog model into sounds and one gameplay action. Awake registers the
 * dog sound groups, adds an audio actor and a footstep component at runtime, and finds the parent
 * Dog and the skinned mesh transform. Each event handler plays a named clip through that one
 * shared audio actor. The indexed handlers map the event's integer to a clip and play nothing for
 * values they do not match. The angry and walk variants simply reuse the plain bark and idle pant
 * handlers.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using PrineVia;

public class DogAnimEvents : MonoBehaviour {

    Dog _Dog;
    TBAudioActor _audioActor;
    Coroutine _pantRoutine;
    public Transform _rootTransform;

    /// <summary>
    /// The handlers below depend on the components created here. GetComponentInChildren returning
    /// no SkinnedMeshRenderer would make the transform access throw.
    /// </summary>
    void Awake() {
        SoundGroupManager.instance.AddNPCGroups(NPCType.Dog);
        _audioActor = gameObject.AddComponent<TBAudioActor>();
        _Dog = GetComponentInParent<Dog>();
        gameObject.AddComponent<DogFootstepSounds>();
        _rootTransform = GetComponentInChildren<SkinnedMeshRenderer>().transform;
    }

    /// <summary>
    /// This goes through the parent Dog, so that Dog must have a target lever assigned whenever
    /// this event fires.
    /// </summary>
    void FlipLever() {
        //trigger the dogs target lever
        _Dog.GetTargetLever().ManuallyFlipTrigger(true, 3);
    }

    void ShortBark() {
        StopPanting();
        _audioActor.PlayClip("dog_bark_short", false, true);
    }

    void MedBark() {
        StopPanting();
        _audioActor.PlayClip("dog_bark_med", false, true);
    }

    void LongBark() {
        StopPanting();
        _audioActor.PlayClip("dog_bark_long", false, true);
    }

    void LongAngryBark() {
        LongBark();
    }

    void MedAngryBark() {
        MedBark();
    }

    void Grunt() {
        StopPanting();
        _audioActor.PlayClip("dog_grunt", false, false);
    }

    void ResumePanting() {

    }

    void StopPanting() {

    }

    void IdlePant() {
        _audioActor.PlayClip("dog_pant_normal", false, false);
    }

    void WalkPant() {
        IdlePant();
    }

    void RunPant() {
        _audioActor.PlayClip("dog_pantRun", false, false);
    }

    /// <summary>
    /// Only index 1 has a clip, named "dog_idlebreak_0" + index, so 1 gives "dog_idlebreak_01". Any
    /// other value plays nothing.
    /// </summary>
    void PlayIdleBreak(int index) {
        // The index is appended after "0", so each further case would need a clip whose name
        // follows that two-digit pattern.
        switch (index) {
            case 1:
                _audioActor.PlayClip("dog_idlebreak_0" + index.ToString(), false, true);
                break;
            default:
                break;
        }
    }

    void PlayScaredReactionEnterSound() {
        _audioActor.PlayClip("dog_scare_reaction_enter", true, true);
    }

    void PlayWhineSound() {
        _audioActor.PlayClip("dog_whine", false, true);
    }

    void PlayScareReactionSound() {
        _audioActor.PlayClip("dog_scare_reaction", false, false);
    }

    void PlayScaredRunSound() {
        _audioActor.PlayClip("dog_run_scared", false, false);
    }

    /// <summary>
    /// An event integer of 1, 2 or 3 selects reaction A, B or C. Zero, negatives or anything above
    /// 3 play nothing.
    /// </summary>
    void PlaySlingshotReaction(int index) {
        switch (index) {
            case 1:
                _audioActor.PlayClip("dog_slingshot_reaction_A", false, true);
                break;
            case 2:
                _audioActor.PlayClip("dog_slingshot_reaction_B", false, true);
                break;
            case 3:
                _audioActor.PlayClip("dog_slingshot_reaction_C", false, true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// An index from 1 to 4 plays the clip with the same numeric suffix. Other values are ignored.
    /// </summary>
    void PlayKidInteractionSound(int index) {
        switch (index) {
            case 1:
                _audioActor.PlayClip("dog_kidInteraction_1", false, true);
                break;
            case 2:
                _audioActor.PlayClip("dog_kidInteraction_2", false, true);
                break;
            case 3:
                _audioActor.PlayClip("dog_kidInteraction_3", false, true);
                break;
            case 4:
                _audioActor.PlayClip("dog_kidInteraction_4", false, true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Only 1 and 2 have clips here. Any other index is silently ignored.
    /// </summary>
    void PlayChaseTailSound(int index) {
        switch (index) {
            case 1:
                _audioActor.PlayClip("dog_chaseTail_1", false, true);
                break;
            case 2:
                _audioActor.PlayClip("dog_chaseTail_2", false, true);
                break;
            default:
                break;
        }
    }

    void PlaySnoreSound() {
        _audioActor.PlayClip("dog_snore", false, true);
    }

    void PlayWokeSound() {
        _audioActor.PlayClip("dog_wake", false, true);
    }

    void PlayCineEndingVO() {
        // Reassigns the audio actor's transform to the mesh transform found in Awake before
        // playing. That assignment stays in effect for every later clip this actor plays.
        _audioActor.transform = _rootTransform;
        _audioActor.PlayClip("dog_vo_ending", false, true);
    }

    /// <summary>
    /// Plays the idle clip and yields each frame while the actor reports a sound playing. It then
    /// starts a fresh copy of itself and stores that in _pantRoutine, so the loop repeats until
    /// that coroutine is stopped.
    /// </summary>
    IEnumerator PantRoutine() {
        _audioActor.PlayClip("dog_idle", false, false);
        while(_audioActor.IsPlayingSound()) {
            yield return null;
        }
        _pantRoutine = StartCoroutine(PantRoutine());
    }
}
