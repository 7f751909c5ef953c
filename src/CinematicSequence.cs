/*
 * Base for cinematic scripts. On Awake it spawns the shared sound groups plus the boy or girl set,
 * chosen by the session's kid type. Subclasses then use helpers that move the follow camera into
 * the story panel's camera zone and start the panels, or show and hide the reticle, hand and kid.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class CinematicSequence : MonoBehaviour {

    public StoryPanelSequence storyPanelSequence;

    public DynamicSoundGroupCreator girlSounds;
    public DynamicSoundGroupCreator boySounds;
    public DynamicSoundGroupCreator sharedSounds;

    protected CameraZone _storyPanelCameraZone;

    protected virtual void Awake() {
        Instantiate(sharedSounds.gameObject);

        // Any kid type other than Boy falls through to the girl sounds.
        if(SessionManager.instance.GetKidType() == KidType.Boy) {
            Instantiate(boySounds.gameObject);
        }
        else {
            Instantiate(girlSounds.gameObject);
        }
    }

    protected void StartStoryPanelSequence() {
        if (SkyboxContainer.instance != null)
            SkyboxContainer.instance.gameObject.SetActive(false);

        // The camera zone is looked up from the story panel's parents at call time, and the camera
        // copies that zone's orientation transform before the panels play.
        _storyPanelCameraZone = storyPanelSequence.GetComponentInParent<CameraZone>();

        ThirdPersonFollowCamera.instance.transform.position = _storyPanelCameraZone.GetOrientationTransform().position;
        ThirdPersonFollowCamera.instance.transform.rotation = _storyPanelCameraZone.GetOrientationTransform().rotation;
        storyPanelSequence.PlaySequence();
    }

    protected void ToggleReticle(bool on) {
        if(PlayerInput.instance) PlayerInput.instance.gameObject.SetActive(on);
        ReticleManager.instance.ToggleParticleTrail(on);
    }

    protected void ToggleHand(bool on) {
        if(PlayerHand.instance) PlayerHand.instance.GetHandTransform().gameObject.SetActive(on);
    }

    protected void ToggleKid(bool on) {
        Kid.instance.gameObject.SetActive(on);
    }

}
