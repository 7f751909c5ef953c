// Stands in for Unity's Input and KeyCode; key and mouse state come from the host through DeviceInput.
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Input
    {
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool GetKey(KeyCode key) => DeviceInput.Keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => DeviceInput.Keys.Contains(key) && !DeviceInput.Last.Keys.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !DeviceInput.Keys.Contains(key) && DeviceInput.Last.Keys.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
    }

    /// <summary>
    /// This stub defines only part of Unity's KeyCode list, so keys such as the keypad keys and
    /// most punctuation keys do not exist here.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11, JoystickButton12,
        JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19
    }
}
