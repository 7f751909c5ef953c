/*
 * Runs the mini-game as a three-state machine driven by one button. In Ready the first press
 * starts play, presses during play make the character jump, and after a loss a press returns to
 * Ready. SetGameState performs each state's side effects: Ready resets the score, spawner and
 * character, InGame starts spawning, and GameOver stops spawning and the character. Spikes and
 * score triggers call in through the static instance.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

namespace MiniGame
{
    public class GameboyGame : MonoBehaviour
    {
        public static GameboyGame instance;

        public GameObject readyText;
        public GameObject gameOverText;

        public TextMesh scoreText;

        private GameState _gameState;

        private GameboyCharacter _Character;
        private GameboySpawnManager _SpawnManager;

        private bool _initialized = false;

        private int _score = 0;

        public enum GameState
        {
            Ready,
            InGame,
            GameOver
        };

        private void Awake()
        {
            instance = this;

            _Character = GetComponentInChildren<GameboyCharacter>();
            _SpawnManager = GetComponent<GameboySpawnManager>();
        }

        /// <summary>
        /// Shows the ready screen once and then hides the whole game. After this first setup,
        /// OnEnable resets it whenever it is shown again.
        /// </summary>
        private void Start()
        {
            SetGameState(GameState.Ready);
            _initialized = true;
            gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            // On first activation OnEnable runs before Start, so the flag skips it then. Any later
            // re-enable starts again at Ready.
            if (_initialized)
                SetGameState(GameState.Ready);
        }

        public void OnButtonPressed()
        {
            switch (_gameState)
            {
                case GameState.Ready:
                    if (TreasureCollection.instance != null)
                        MasterAudio.PlaySound3DFollowTransform("treasure_gameboy_startgame", TreasureCollection.instance.GetSelectedModel().transform);
                    SetGameState(GameState.InGame);
                    break;
                case GameState.InGame:
                    _Character.Jump();
                    break;
                case GameState.GameOver:
                    SetGameState(GameState.Ready);
                    break;
            }

        }

        public void SetGameState(GameState state)
        {
            switch (state)
            {
                case GameState.Ready:
                    ResetScore();
                    readyText.SetActive(true);
                    gameOverText.SetActive(false);
                    _SpawnManager.Reset();
                    _Character.Reset();
                    break;
                case GameState.InGame:
                    // Starts the run animation on the bottom track with the sprite unflipped.
                    _Character.Run(false);
                    readyText.SetActive(false);
                    _SpawnManager.StartSpawning();
                    break;
                case GameState.GameOver:
                    if (TreasureCollection.instance != null)
                        MasterAudio.PlaySound3DFollowTransform("treasure_gameboy_lose", TreasureCollection.instance.GetSelectedModel().transform);
                    gameOverText.SetActive(true);
                    _Character.StopMovement();
                    _SpawnManager.StopSpawning();
                    break;
            }
            // Recorded after the side effects, so the next button press is routed by the new
            // state.
            _gameState = state;
        }

        private void SetScore(int score)
        {
            _score = score;
            // The text updates on every change; for example, IncrementScore from 4 stores 5 and
            // shows "5".
            scoreText.text = score.ToString();
        }

        public void IncrementScore()
        {
            SetScore(_score + 1);
        }

        private void ResetScore()
        {
            SetScore(0);
        }
    }
}
