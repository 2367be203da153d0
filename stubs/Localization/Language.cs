// Stand-in for the localization plug-in: the current language (kept in PlayerPrefs) and string tables from the app's Languages folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public enum LanguageCode { EN, RU, ID, UK, RO, ZH, ES, ZH_TW, JA }

public static class Language
{
    const string Key = "Language";
    static readonly Dictionary<LanguageCode, Dictionary<string, string>> tables = new Dictionary<LanguageCode, Dictionary<string, string>>();

    public static LanguageCode CurrentLanguage()
    {
        return Enum.TryParse(PlayerPrefs.GetString(Key), out LanguageCode code) ? code : LanguageCode.EN;
    }

    public static void SwitchLanguage(LanguageCode code) { PlayerPrefs.SetString(Key, code.ToString()); }

    public static void SwitchLanguage(string code)
    {
        if (Enum.TryParse(code, out LanguageCode parsed)) SwitchLanguage(parsed);
    }

    /// <summary>The key's text in the current language, else in English, else the key.</summary>
    public static string Get(string key)
    {
        return Table(CurrentLanguage()).TryGetValue(key, out var text) || Table(LanguageCode.EN).TryGetValue(key, out text) ? text : key;
    }

    static Dictionary<string, string> Table(LanguageCode code)
    {
        if (tables.TryGetValue(code, out var table)) return table;
        string path = Path.Combine(AppContext.BaseDirectory, "Languages", code + ".txt");
        return tables[code] = File.Exists(path)
            ? File.ReadAllLines(path).Where(l => l.Contains('=')).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1))
            : new Dictionary<string, string>();
    }
}

/// <summary>Localizes a UI text in the plug-in; empty here.</summary>
public class LocalizeUIText : MonoBehaviour { }
