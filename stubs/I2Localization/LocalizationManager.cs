// Stand-in for I2 Localization (Inter Illusion): LocalizationManager and ScriptLocalization. The language source
// is the text asset Resources/I2Languages (JSON: "languages" maps each language name to its code, "terms" maps
// each term to its translation per language name). A term with no translation for the current language falls
// back to the first language that has one; the chosen language is kept in PlayerPrefs ("I2 Language").
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        const string PrefsKey = "I2 Language";
        static Dictionary<string, string> _codes;                          // language name -> code, in source order
        static List<string> _languages;
        static Dictionary<string, Dictionary<string, string>> _terms;       // term -> language name -> text

        static void Load()
        {
            if (_terms != null) return;
            _codes = new Dictionary<string, string>();
            _languages = new List<string>();
            _terms = new Dictionary<string, Dictionary<string, string>>();
            var asset = Resources.Load<TextAsset>("I2Languages");
            if (asset == null) { Debug.LogError("I2 Localization: no language source (Resources/I2Languages)"); return; }
            using var doc = JsonDocument.Parse(asset.text);
            foreach (var lang in doc.RootElement.GetProperty("languages").EnumerateObject())
            {
                _languages.Add(lang.Name);
                _codes[lang.Name] = lang.Value.GetString();
            }
            foreach (var term in doc.RootElement.GetProperty("terms").EnumerateObject())
            {
                var texts = new Dictionary<string, string>();
                foreach (var t in term.Value.EnumerateObject()) texts[t.Name] = t.Value.GetString();
                _terms[term.Name] = texts;
            }
        }

        /// <summary>The saved language, else the system language if the source has it, else the first one. Setting
        /// a language the source lacks is ignored.</summary>
        public static string CurrentLanguage
        {
            get
            {
                Load();
                string saved = PlayerPrefs.GetString(PrefsKey, "");
                if (_codes.ContainsKey(saved)) return saved;
                string system = Application.systemLanguage.ToString();
                if (_codes.ContainsKey(system)) return system;
                return _languages.Count > 0 ? _languages[0] : "";
            }
            set
            {
                Load();
                if (value != null && _codes.ContainsKey(value)) PlayerPrefs.SetString(PrefsKey, value);
            }
        }

        public static string CurrentLanguageCode => _codes.TryGetValue(CurrentLanguage, out var c) ? c : "";

        /// <summary>The term in the current language; null when the source has no such term.</summary>
        public static string GetTranslation(string Term)
        {
            Load();
            if (Term == null || !_terms.TryGetValue(Term, out var texts)) return null;
            if (texts.TryGetValue(CurrentLanguage, out var text) && !string.IsNullOrEmpty(text)) return text;
            foreach (var lang in _languages)
                if (texts.TryGetValue(lang, out text) && !string.IsNullOrEmpty(text)) return text;
            return null;
        }
    }

    public static class ScriptLocalization
    {
        public static string Get(string Term) => LocalizationManager.GetTranslation(Term);
    }
}
