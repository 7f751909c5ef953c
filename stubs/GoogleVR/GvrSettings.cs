// Stand-in for the Google VR SDK: GvrSettings, the user's Daydream settings. The handedness is the one the
// device reports; the stand-in device is set up right-handed.
public static class GvrSettings
{
    public enum UserPrefsHandedness { Error = -1, Right = 0, Left = 1 }

    public static UserPrefsHandedness Handedness => UserPrefsHandedness.Right;
}
