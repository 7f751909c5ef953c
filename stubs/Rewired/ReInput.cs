// Stand-in for Rewired (Guavaman): ReInput.players.GetPlayer(id) and Player's button and axis queries. Every
// player reads the host's keys (UnityEngine.StandIn.DeviceInput.Keys) through a fixed action map standing in for
// the one in the game's "Rewired Input Manager" prefab: the action ids are those TBGamepad asks for, bound to the
// standard gamepad buttons, the arrow keys for the d-pad and key pairs for the stick axes. Pressed/released this frame compares the keys
// with DeviceInput.Last.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace Rewired
{
    public static class ReInput
    {
        public static readonly PlayerHelper players = new PlayerHelper();

        public sealed class PlayerHelper
        {
            readonly Dictionary<int, Player> _players = new Dictionary<int, Player>();

            public Player GetPlayer(int playerId)
            {
                if (!_players.TryGetValue(playerId, out var p)) _players[playerId] = p = new Player(playerId);
                return p;
            }
        }

        /// <summary>Button actions: 0-3 face buttons, 8/9 bumpers, 10/11 triggers (keys Q/E), 12/13 stick clicks,
        /// 14 start, 15 select, 16-19 d-pad up/down/left/right (arrow keys).</summary>
        internal static readonly Dictionary<int, KeyCode> Buttons = new Dictionary<int, KeyCode>
        {
            { 0, KeyCode.JoystickButton0 }, { 1, KeyCode.JoystickButton1 }, { 2, KeyCode.JoystickButton2 }, { 3, KeyCode.JoystickButton3 },
            { 8, KeyCode.JoystickButton4 }, { 9, KeyCode.JoystickButton5 }, { 10, KeyCode.Q }, { 11, KeyCode.E },
            { 12, KeyCode.JoystickButton8 }, { 13, KeyCode.JoystickButton9 }, { 14, KeyCode.JoystickButton7 }, { 15, KeyCode.JoystickButton6 },
            { 16, KeyCode.UpArrow }, { 17, KeyCode.DownArrow }, { 18, KeyCode.LeftArrow }, { 19, KeyCode.RightArrow },
        };

        /// <summary>Axis actions 4-7 (left stick x/y, right stick x/y) as negative/positive key pairs.</summary>
        internal static readonly Dictionary<int, KeyCode[]> Axes = new Dictionary<int, KeyCode[]>
        {
            { 4, new[] { KeyCode.A, KeyCode.D } }, { 5, new[] { KeyCode.S, KeyCode.W } },
            { 6, new[] { KeyCode.J, KeyCode.L } }, { 7, new[] { KeyCode.K, KeyCode.I } },
        };
    }

    public sealed class Player
    {
        internal Player(int id) { }

        static float Value(int actionId, ICollection<KeyCode> keys)
        {
            if (ReInput.Buttons.TryGetValue(actionId, out var key)) return keys.Contains(key) ? 1f : 0f;
            if (ReInput.Axes.TryGetValue(actionId, out var pair))
                return (keys.Contains(pair[1]) ? 1f : 0f) - (keys.Contains(pair[0]) ? 1f : 0f);
            return 0f;
        }

        public bool GetButton(int actionId) => Value(actionId, DeviceInput.Keys) != 0f;
        public bool GetButtonDown(int actionId) => GetButton(actionId) && Value(actionId, DeviceInput.Last.Keys) == 0f;
        public bool GetButtonUp(int actionId) => !GetButton(actionId) && Value(actionId, DeviceInput.Last.Keys) != 0f;
        public float GetAxis(int actionId) => Value(actionId, DeviceInput.Keys);
    }
}
