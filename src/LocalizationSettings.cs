/*
 * Asset that stores sheet titles, whether to use the system language by default, and a default
 * language code.
 */
using UnityEngine;
using System;

[Serializable]
public class LocalizationSettings : ScriptableObject {
    public string[] sheetTitles;
    public bool useSystemLanguagePerDefault = true;
    public string defaultLangCode = "EN";

    /// <summary>
    /// Upper-cases the code and compares it with each LanguageCode name, so "en" matches EN. A code
    /// that matches no name is logged and falls back to EN.
    /// </summary>
    public static LanguageCode GetLanguageEnum(string langCode) {
        langCode = langCode.ToUpper();

        foreach (LanguageCode test_langCode in Enum.GetValues(typeof(LanguageCode))) {
            if (test_langCode.ToString() + string.Empty == langCode) {
                return test_langCode;
            }
        }

        Debug.LogError("ERORR: There is no language: [" + langCode + "]");
        return LanguageCode.EN;
    }
}
