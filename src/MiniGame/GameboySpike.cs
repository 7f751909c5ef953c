/*
 * Ends the round as soon as the character enters any spike's trigger.
 */
using UnityEngine;

namespace MiniGame
{
    public class GameboySpike : MonoBehaviour
    {
        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.gameObject == GameboyCharacter.instance.gameObject)
            {
                GameboyGame.instance.SetGameState(GameboyGame.GameState.GameOver);
            }
        }
    }
}
