/*
 * Gives one point the first time the character enters this trigger.
 */
using UnityEngine;

namespace MiniGame
{
    public class GameboyScoreTrigger : MonoBehaviour
    {
        private bool _triggered = false;

        private void OnEnable()
        {
            // Clears the flag each time the object is enabled, so a reused trigger can score
            // again.
            _triggered = false;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            // Later entries, such as leaving and coming back, add nothing.
            if (_triggered)
                return;
            if (other.gameObject == GameboyCharacter.instance.gameObject)
            {
                _triggered = true;
                GameboyGame.instance.IncrementScore();
            }
        }

    }
}
