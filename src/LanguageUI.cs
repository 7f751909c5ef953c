using UnityEngine;
using PrineVia;
using I2.Loc;

/// <summary>
/// Language screen: each button stores its language in the player settings, saves them and applies
/// the language. SetLanguage is also used at boot, before any scene UI exists.
/// </summary>
public class LanguageUI : MonoBehaviour
{
    public void OnEnglishSelected()    { SelectLanguage(SystemLanguage.English, "en_"); }
    public void OnSpanishSelected()    { SelectLanguage(SystemLanguage.Spanish, "es_"); }
    public void OnGermanSelected()     { SelectLanguage(SystemLanguage.German, "de_"); }
    public void OnFrenchSelected()     { SelectLanguage(SystemLanguage.French, "fr_"); }
    public void OnPortugueseSelected() { SelectLanguage(SystemLanguage.Portuguese, "pt_"); }

    void SelectLanguage(SystemLanguage language, string prefix)
    {
        TBGameSettings.playerSettings.languageFull = language;
        TBGameSettings.playerSettings.languagePrefix = prefix;
        TBGameSettings.SavePlayerSettings();

        SetLanguage(language);
        // Voice-over and Master Audio follow the new language prefix.
        TBAudioManager.instance.ResetLocalizationSettings();
    }

    /// <summary>
    /// Makes I2 Localization use the language; one it has no terms for leaves the current one.
    /// </summary>
    public static void SetLanguage(SystemLanguage language)
    {
        LocalizationManager.CurrentLanguage = language.ToString();
    }
}
