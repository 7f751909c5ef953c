// Stand-in for the Google VR SDK: GvrController, the Daydream controller's state. While an enabled GvrController
// exists its statics read the host's UnityEngine.StandIn.DeviceInput; pressed/released this frame compares the
// current state with DeviceInput.Last (the previous frame's).
using UnityEngine;
using UnityEngine.StandIn;

public class GvrController : MonoBehaviour
{
    static GvrController _instance;

    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Debug.LogError("More than one GvrController instance was found in your scene. Ensure that there is only one GvrController.");
            enabled = false;
            return;
        }
        _instance = this;
    }

    void OnDestroy()
    {
        if (_instance == this) _instance = null;
    }

    static bool On => _instance != null && _instance.isActiveAndEnabled;

    public static Quaternion Orientation => On ? DeviceInput.Orientation : Quaternion.identity;

    public static bool IsTouching => On && DeviceInput.IsTouching;
    public static bool TouchDown => On && DeviceInput.IsTouching && !DeviceInput.Last.IsTouching;
    public static bool TouchUp => On && !DeviceInput.IsTouching && DeviceInput.Last.IsTouching;
    /// <summary>(0,0) top-left to (1,1) bottom-right.</summary>
    public static Vector2 TouchPos => On ? DeviceInput.TouchPos : Vector2.zero;

    public static bool ClickButton => On && DeviceInput.ClickButton;
    public static bool ClickButtonDown => On && DeviceInput.ClickButton && !DeviceInput.Last.ClickButton;
    public static bool ClickButtonUp => On && !DeviceInput.ClickButton && DeviceInput.Last.ClickButton;

    public static bool AppButton => On && DeviceInput.AppButton;
    public static bool AppButtonDown => On && DeviceInput.AppButton && !DeviceInput.Last.AppButton;
    public static bool AppButtonUp => On && !DeviceInput.AppButton && DeviceInput.Last.AppButton;
}
