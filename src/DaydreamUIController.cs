using UnityEngine;
using UnityEngine.UI;
using PrineVia;

/// <summary>
/// The controller model seen in menus: hint labels at its click and app buttons, and the material
/// swap that lets it draw over the pause sphere. Last Awake wins the instance.
/// </summary>
public class DaydreamUIController : MonoBehaviour
{
    public static DaydreamUIController instance;

    /// <summary>
    /// Set right after Instantiate (after Awake), so it is honoured in Start.
    /// </summary>
    public bool disableAtStart;

    public Text clickButtonTooltip;
    public Text appButtonTooltip;

    public Renderer controllerRenderer;
    public Material defaultMaterial;
    public Material pauseMenuMaterial;

    private string _clickButtonDefaultText;
    private string _appButtonDefaultText;

    void Awake()
    {
        instance = this;

        // The labels' scene text is the default hint; both start hidden.
        _clickButtonDefaultText = clickButtonTooltip.text;
        _appButtonDefaultText = appButtonTooltip.text;
        clickButtonTooltip.gameObject.SetActive(false);
        appButtonTooltip.gameObject.SetActive(false);
    }

    void Start()
    {
        if (disableAtStart)
            gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows or hides the hint at a controller button; an empty text shows the default hint.
    /// </summary>
    public void ToggleTooltip(bool show, TBAVRInputType button, string text)
    {
        Text tooltip;
        string defaultText;
        switch (button)
        {
            case TBAVRInputType.ClickButton:
                tooltip = clickButtonTooltip;
                defaultText = _clickButtonDefaultText;
                break;
            case TBAVRInputType.AppButton:
                tooltip = appButtonTooltip;
                defaultText = _appButtonDefaultText;
                break;
            default:
                return;
        }

        tooltip.text = string.IsNullOrEmpty(text) ? defaultText : text;
        tooltip.gameObject.SetActive(show);
    }

    public void SetToPauseMenuMaterial()
    {
        controllerRenderer.sharedMaterial = pauseMenuMaterial;
    }

    public void SetToDefaultMaterial()
    {
        controllerRenderer.sharedMaterial = defaultMaterial;
    }
}
