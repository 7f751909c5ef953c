/*
 * Drives the mini-game's runner, which switches between a bottom track and a top track. Each
 * public Jump call tweens the object to the other track while turning it half a circle. When it
 * lands, the animator goes back to running and the sprite is mirrored to match the track. Reset
 * puts it back on the bottom, upright and idle, and StopMovement freezes it in place by killing
 * its tweens.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;

namespace MiniGame
{
    public class GameboyCharacter : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the game, spikes and score triggers can reach this character.
        /// </summary>
        public static GameboyCharacter instance;

        [HideInInspector] public Transform transform;

        public Vector3 bottomPosition;
        public Vector3 topPosition;

        private Animator _Animator;
        private int idleHash;
        private int runHash;
        private int jumpHash;
        private float _jumpSpeed = 10f;
        /// <summary>
        /// Direction of the next jump. It starts true so the first jump from the bottom goes up,
        /// and it is toggled after every jump.
        /// </summary>
        private bool _goingUp = true;

        /// <summary>
        /// Half a turn about z, so on the top track the character hangs upside down.
        /// </summary>
        private Vector3 _topRotation = new Vector3(0f, 0f, 180f);

        private SpriteRenderer _Sprite;
        private bool _flipped;

        private void Awake()
        {
            instance = this;

            transform = GetComponent<Transform>();
            _Animator = GetComponent<Animator>();
            idleHash = Animator.StringToHash("idleTrigger");
            runHash = Animator.StringToHash("runTrigger");
            jumpHash = Animator.StringToHash("jumpTrigger");
            _Sprite = GetComponentInChildren<SpriteRenderer>();
        }

        public void Jump()
        {
            _Animator.SetTrigger(jumpHash);
            // Passes the current direction; the private overload then toggles _goingUp for the
            // next press.
            Jump(_goingUp);
        }

        private void Jump(bool toTop)
        {
            // Kills any running move or rotation, so a press in mid-air restarts from the current
            // pose toward the new target.
            transform.DOKill();
            // SetSpeedBased makes 10 a speed in units per second, so a 5-unit move takes 0.5 s.
            // Landing calls Run with the track that was reached.
            transform.DOLocalMove(toTop ? topPosition : bottomPosition, _jumpSpeed).SetSpeedBased().SetEase(Ease.InSine).OnComplete(() =>
            {
                Run(toTop);
            });

            if (toTop)
            {
                if (TreasureCollection.instance != null)
                    MasterAudio.PlaySound3DFollowTransform("treasure_gameboy_jump_up", TreasureCollection.instance.GetSelectedModel().transform);
                // Speed-based rotation at 10 × 40 = 400 degrees per second turns 180° in 0.45 s.
                // The sprite is mirrored only once the turn ends.
                transform.DOLocalRotate(_topRotation, _jumpSpeed * 40f).SetSpeedBased().SetEase(Ease.InQuad).OnComplete(() =>
                {
                    Flip(true);
                });
            }
            else
            {
                if (TreasureCollection.instance != null)
                    MasterAudio.PlaySound3DFollowTransform("treasure_gameboy_jump_down", TreasureCollection.instance.GetSelectedModel().transform);
                transform.DOLocalRotate(Vector3.zero, _jumpSpeed * 40f).SetSpeedBased().SetEase(Ease.InQuad).OnComplete(() =>
                {
                    Flip(false);
                });
            }

            _goingUp = !_goingUp;
        }

        public void Run(bool onTop)
        {
            _Animator.SetTrigger(runHash);

            if (TreasureCollection.instance != null)
                MasterAudio.PlaySound3DFollowTransform("treasure_gameboy_land", TreasureCollection.instance.GetSelectedModel().transform);

            // Mirrors the sprite on the top track so it still faces forward while rotated.
            _Sprite.flipX = onTop;
        }

        private void Flip(bool onTop)
        {
            _Sprite.flipX = onTop;
        }

        public void Reset()
        {
            transform.localPosition = bottomPosition;
            transform.localEulerAngles = Vector3.zero;
            _goingUp = true;
            _Animator.SetTrigger(idleHash);
            _Sprite.flipX = false;
        }

        public void StopMovement()
        {
            transform.DOKill();
            // Leaves the animator on the jump trigger as the frozen pose after a loss.
            _Animator.SetTrigger(jumpHash);
        }
    }

}
