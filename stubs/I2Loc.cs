// Stand-in for I2 Localization (I2.Loc): LocalizationManager, ILocalizationParamsManager and the
// Localize component. Languages and terms come from Resources/I2Languages.json:
// {"languages":[...], "terms":{"Term":["text in language 0", "text in language 1", ...]}}.
// (I2.Loc.ScriptLocalization is in src/.)
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UnityEngine;

namespace I2.Loc
{
    public interface ILocalizationParamsManager
    {
        string GetParameterValue(string Param);
    }

    public static class LocalizationManager
    {
        class Data { public string[] languages; public Dictionary<string, string[]> terms; }

        const string LanguageKey = "I2 Language";
        static Data _data;
        static string _language;
        public static List<ILocalizationParamsManager> ParamManagers = new List<ILocalizationParamsManager>();
        public static event Action OnLocalizeEvent;

        static LocalizationManager() { Host.onReset += () => { ParamManagers.Clear(); OnLocalizeEvent = null; _language = null; }; }

        static Data D => _data ??= JsonConvert.DeserializeObject<Data>(
            (Resources.Load<TextAsset>("I2Languages") ?? throw new InvalidOperationException("Resources/I2Languages.json is missing")).text);

        // Starts on the language chosen last (kept in PlayerPrefs), else the first of the data file; setting a
        // known other language keeps it and re-localizes everything.
        public static string CurrentLanguage
        {
            get => _language ??= Array.IndexOf(D.languages, PlayerPrefs.GetString(LanguageKey)) >= 0 ? PlayerPrefs.GetString(LanguageKey) : D.languages[0];
            set
            {
                if (value == CurrentLanguage || Array.IndexOf(D.languages, value) < 0) return;
                _language = value;
                PlayerPrefs.SetString(LanguageKey, value);
                LocalizeAll(true);
            }
        }

        public static string[] GetAllLanguages(bool SkipDisabled = true) => (string[])D.languages.Clone();

        // The term's text in the current (or override) language, null for an unknown term.
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            int i = Array.IndexOf(D.languages, overrideLanguage);
            if (i < 0) i = Array.IndexOf(D.languages, CurrentLanguage);
            if (Term == null || !D.terms.TryGetValue(Term, out var texts) || i >= texts.Length) return null;
            return applyParameters ? ApplyParameters(texts[i]) : texts[i];
        }

        // Each {[NAME]} takes the first non-null value of the ParamManagers; with none it stays as written.
        static string ApplyParameters(string text) => Regex.Replace(text, @"\{\[(.*?)\]\}", m =>
        {
            foreach (var pm in ParamManagers)
            {
                var v = pm.GetParameterValue(m.Groups[1].Value);
                if (v != null) return v;
            }
            return m.Value;
        });

        public static void LocalizeAll(bool Force = false)
        {
            foreach (var l in UnityEngine.Object.FindObjectsOfType<Localize>()) l.OnLocalize(Force);
            OnLocalizeEvent?.Invoke();
        }
    }

    // Writes the translation of its term (parameters applied) into the UI Text on its GameObject.
    public class Localize : MonoBehaviour
    {
        public string mTerm;

        void OnEnable() => OnLocalize(true);

        public void SetTerm(string primary)
        {
            mTerm = primary;
            OnLocalize(true);
        }

        // An unknown term is shown as written.
        public void OnLocalize(bool Force = false)
        {
            if (!Force && !isActiveAndEnabled || string.IsNullOrEmpty(mTerm)) return;
            var text = GetComponent<UnityEngine.UI.Text>();
            if (text != null) text.text = LocalizationManager.GetTranslation(mTerm, applyParameters: true) ?? mTerm;
        }
    }
}
