/*
 * Plays a looping swing sound that follows the racket, and sets its volume from how far the racket
 * moves each frame.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using PrineVia;

public class TreasureTennisRacketBehavior : TreasureBehavior {
    
    private Vector3 _lastPosition;
    private PlaySoundResult _wooshingSound;
    
    protected override void OnEnable()
    {
        _wooshingSound = MasterAudio.PlaySound3DFollowTransform("treasure_tennisracket_loop", transform);
        if (_wooshingSound != null) {
            // The loop starts silent, so only motion raises the volume.
            _wooshingSound.ActingVariation.VarAudio.volume = 0f;
        }
        // Reset so the first frame after enabling does not see a jump from an old position.
        _lastPosition = transform.position;
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        if (_wooshingSound != null) {
            _wooshingSound.ActingVariation.Stop();
        }
        base.OnDisable();
    }

    void Update()
    {
        // Skipped while the selected model is animating in or out, so that motion makes no woosh,
        // and when the loop did not play.
        if (_wooshingSound == null || TreasureCollection.instance.GetSelectedModel().IsTransitioning()) {
            return;
        }
        // Squared distance moved this frame, scaled and clamped to 1. For example, 0.02 units
        // gives 0.0004 × 500 = 0.2.
        float speed = (transform.position - _lastPosition).sqrMagnitude * 500;
        if (speed > 1f) {
            speed = 1f;
        }
        // Eases toward the target instead of jumping, at a rate of ten times the frame time.
        _wooshingSound.ActingVariation.VarAudio.volume = Mathf.Lerp(_wooshingSound.ActingVariation.VarAudio.volume, speed, Time.deltaTime * 10);
        _lastPosition = transform.position;
    }
}
