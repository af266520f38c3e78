using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's texts by key, in the current language. Each language is a text file in Resources,
/// Localization/{code}.txt, holding one "key=value" line per text; "\n" inside a value marks a line
/// break, and blank lines and lines starting with '#' are skipped. The code ("EN", "CN") is what
/// SettingData.xml stores and what LanguagePanel names its buttons after.
/// </summary>
public static class LTLocalization
{
    private const string DefaultCode = "EN";

    private static readonly string[] codes = { "EN", "CN" };
    private static readonly SystemLanguage[] languages = { SystemLanguage.English, SystemLanguage.ChineseSimplified };

    private static string currCode;
    private static Dictionary<string, string> texts;
    private static readonly Dictionary<string, Dictionary<string, string>> loaded = new Dictionary<string, Dictionary<string, string>>();

    /// <summary>
    /// Follows the device language ("SystemLanguage" in the settings). This build has no device
    /// language to read, so it is the default language, English.
    /// </summary>
    public static void Init()
    {
        SetCode(DefaultCode);
    }

    /// <summary>
    /// Chinese in any form is the Chinese text; every other language is English.
    /// </summary>
    public static void ManualSetLanguage(SystemLanguage language)
    {
        SetCode(GetCode(language));
    }

    public static string GetCurrentLangauage()
    {
        CheckLoaded();
        return currCode;
    }

    public static SystemLanguage GetCurrentLangauageEnum()
    {
        CheckLoaded();
        return languages[Array.IndexOf(codes, currCode)];
    }

    /// <summary>
    /// Takes a language code ("EN", "CN"), as saved in SettingData.xml and named by LanguagePanel's
    /// buttons; anything else is English.
    /// </summary>
    public static SystemLanguage GetLanguageEnum(string name)
    {
        int i = Array.IndexOf(codes, name);
        return i < 0 ? SystemLanguage.English : languages[i];
    }

    public static bool HaveText(string key)
    {
        CheckLoaded();
        return key != null && texts.ContainsKey(key);
    }

    /// <summary>
    /// A key with no text gives the key itself.
    /// </summary>
    public static string GetText(string key)
    {
        return GetText(key, true);
    }

    /// <summary>
    /// lineBreak false is for one-line labels: the text's line breaks become spaces.
    /// </summary>
    public static string GetText(string key, bool lineBreak)
    {
        CheckLoaded();
        string value;
        if (key == null || !texts.TryGetValue(key, out value))
        {
            return key;
        }
        return value.Replace("\\n", lineBreak ? "\n" : " ");
    }

    public static void GetText(Text text, string key)
    {
        text.text = GetText(key, true);
    }

    public static void GetText(Text text, string key, bool lineBreak)
    {
        text.text = GetText(key, lineBreak);
    }

    /// <summary>
    /// Shows the content as given (numbers, prices, texts already looked up).
    /// </summary>
    public static void SetText(Text text, string content)
    {
        text.text = content;
    }

    private static string GetCode(SystemLanguage language)
    {
        if (language == SystemLanguage.Chinese || language == SystemLanguage.ChineseSimplified)
        {
            return "CN";
        }
        return DefaultCode;
    }

    private static void CheckLoaded()
    {
        if (texts == null)
        {
            SetCode(DefaultCode);
        }
    }

    private static void SetCode(string code)
    {
        Dictionary<string, string> table;
        if (!loaded.TryGetValue(code, out table))
        {
            table = new Dictionary<string, string>();
            TextAsset asset = Resources.Load<TextAsset>("Localization/" + code);
            if (asset != null)
            {
                string[] lines = asset.text.Split('\n');
                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i].Trim();
                    int split = line.IndexOf('=');
                    if (line.Length == 0 || line[0] == '#' || split <= 0)
                    {
                        continue;
                    }
                    table[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                }
            }
            loaded.Add(code, table);
        }
        currCode = code;
        texts = table;
    }
}
