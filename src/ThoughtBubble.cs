/*
 * Shows a three-part thought bubble whose small, medium and large pieces scale in with staggered
 * DOTween tweens, each playing an appear sound. Show zeroes the pieces, turns the bubble toward
 * the camera rig center about the vertical axis, and replays the prebuilt sequence. Hide
 * deactivates the art and flash particles, and deactivating the art rebuilds the sequence.
 * GrowLarge scales the large bubble up and fades in a looping sound.
 */
using UnityEngine;
using PrineVia;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class ThoughtBubble : MonoBehaviour
{
    public static ThoughtBubble instance;

    [HideInInspector] public Transform transform;

    public Transform smallBubble;
    public Transform medBubble;
    public Transform largeBubble;
    private Transform _ThoughtBubbleArt;
    private ParticleSystem _FlashParticles;
    private Sequence _showBubbleSequence;

    private float _defaultScale = 0.5f;
    private float _enlargedScale = 30.0f;

    private void Awake()
    {
        instance = this;
        transform = GetComponent<Transform>();
        InitShowSequence();
        // The art is taken to be the first child.
        _ThoughtBubbleArt = transform.GetChild(0);
        _FlashParticles = GetComponentInChildren<ParticleSystem>();
        _FlashParticles.gameObject.SetActive(false);
        ToggleThoughtBubbleArt(false);
    }

    private void InitShowSequence()
    {
        _showBubbleSequence = DOTween.Sequence();
        // Joined tweens share a start point, so the delays stagger them: starts at 0, 0.125 and
        // 0.25 s, with the last ending at 0.75 s.
        Tween smallTween = smallBubble.DOScale(1.0f, 0.5f).SetEase(Ease.OutQuad).OnStart(PlayBubbleAppearSound);
        Tween medTween = medBubble.DOScale(1.0f, 0.5f).SetDelay(0.125f).SetEase(Ease.OutQuad).OnStart(PlayBubbleAppearSound);
        Tween largeTween = largeBubble.DOScale(1.0f, 0.5f).SetDelay(0.25f).SetEase(Ease.OutQuad).OnStart(PlayBubbleAppearSound);
        _showBubbleSequence.Append(smallTween).Join(medTween).Join(largeTween);
        // Rewind resets the sequence to the beginning and pauses it, so building it does not play
        // it.
        _showBubbleSequence.Rewind();
    }

    private void SetScaleOfAllBubbles(float scale)
    {
        smallBubble.localScale = Vector3.one * scale;
        medBubble.localScale = Vector3.one * scale;
        largeBubble.localScale = Vector3.one * scale;
    }

    public Sequence Show()
    {

        // The tweens grow each piece from 0 to scale 1.
        SetScaleOfAllBubbles(0);
        // The direction is flattened so the bubble only yaws toward the player.
        transform.rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(TBCameraRig.instance.GetTBCenter().position - transform.position, Vector3.up));
        ToggleThoughtBubbleArt(true);
        //need to rewind this everytime because of weird dotween edge cases
        _showBubbleSequence.Rewind();
        return _showBubbleSequence.Play();
    }

    public void Hide()
    {
        _FlashParticles.gameObject.SetActive(false);
        ToggleThoughtBubbleArt(false);
    }

    public void GrowLarge()
    {
        MasterAudio.PlaySound("itm_thoughtBubble_loop");
        // The volume is zeroed before the fade so the loop rises from silence to full over 2
        // seconds.
        MasterAudio.SetGroupVolume("itm_thoughtBubble_loop", 0);
        MasterAudio.FadeSoundGroupToVolume("itm_thoughtBubble_loop", 1.0f, 2.0f);
        MasterAudio.PlaySound("itm_thoughtBubble_enter");
        // This tween is not part of the show sequence. Show resets this scale through
        // SetScaleOfAllBubbles.
        largeBubble.DOScale(_enlargedScale, 1.5f).SetEase(Ease.InQuad);
    }

    private void ToggleThoughtBubbleArt( bool on )
    {
        _ThoughtBubbleArt.gameObject.SetActive( on );
        // Each hide builds a fresh sequence, so the next Show uses new tweens.
        if( !on ) InitShowSequence(); //reset scale stuff
    }

    public void PlayFlashParticles()
    {
        _FlashParticles.gameObject.SetActive( true );
        _FlashParticles.Play();
    }

    private void PlayBubbleAppearSound()
    {
        MasterAudio.PlaySound3DAtTransform("itm_thoughtBubble_appear", transform);
    }
}
