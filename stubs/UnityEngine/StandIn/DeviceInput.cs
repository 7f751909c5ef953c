// Host-side input of the stand-in engine (not Unity's): the controller and key state the host sets for each frame.
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// Holds the controller and key state the host sets each frame; Snapshot copies it into Last
    /// with its own key set, so later key changes leave Last unchanged, and Reset clears both.
    /// </summary>
    public static class DeviceInput
    {
        public sealed class State
        {
            public bool ClickButton, AppButton, HomeButton, IsTouching;
            public Vector2 TouchPos;
            public Quaternion Orientation = Quaternion.identity;
            public Vector3 Gyro, Accel;
            public HashSet<KeyCode> Keys = new HashSet<KeyCode>();
        }

        public static bool ClickButton { get; set; }
        public static bool AppButton { get; set; }
        public static bool HomeButton { get; set; }
        public static bool IsTouching { get; set; }
        // 0..1, (0,0) top-left, as Google VR reports it.
        public static Vector2 TouchPos { get; set; }
        public static Quaternion Orientation { get; set; } = Quaternion.identity;
        public static Vector3 Gyro { get; set; }
        public static Vector3 Accel { get; set; }
        public static HashSet<KeyCode> Keys { get; } = new HashSet<KeyCode>();
        // The state at the end of the previous frame.
        public static State Last { get; private set; } = new State();

        internal static void Snapshot()
        {
            Last = new State
            {
                ClickButton = ClickButton, AppButton = AppButton, HomeButton = HomeButton, IsTouching = IsTouching,
                TouchPos = TouchPos, Orientation = Orientation, Gyro = Gyro, Accel = Accel, Keys = new HashSet<KeyCode>(Keys)
            };
        }

        internal static void Reset()
        {
            ClickButton = AppButton = HomeButton = IsTouching = false;
            TouchPos = Vector2.zero; Orientation = Quaternion.identity; Gyro = Accel = Vector3.zero;
            Keys.Clear();
            Last = new State();
        }
    }
}
