// Stand-in for the localisation package's static Language class (M2H Localization Package): texts
// by key from sheets, in the current language. A key with no entry comes back as itself.
//
// The sheets are data files shipped in a part folder's Resources/Languages folder: one sub-folder
// per language code, one file per sheet, <folder>/<langCode>/<SheetTitle>.txt, with one KEY=text entry a line (blank
// lines and lines starting with # are skipped; \n in a text stands for a line break). The
// language is "en" until SwitchLanguage picks another that has a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public static class Language
{
    const string DefaultLanguage = "en";

    static string currentLanguage = DefaultLanguage;
    static string loadedFolder;
    static Dictionary<string, Dictionary<string, string>> sheets;

    static string DataFolder()
    {
        foreach (string part in Directory.GetDirectories(UnityEngine.Application.dataPath, "00*").OrderBy(d => d, StringComparer.Ordinal))
        {
            string languages = Path.Combine(part, "Resources", "Languages");
            if (Directory.Exists(languages))
            {
                return languages;
            }
        }
        return Path.Combine(UnityEngine.Application.dataPath, "Languages");
    }

    /// <summary>The sheets of the current language, by title, read once per language and folder.</summary>
    static Dictionary<string, Dictionary<string, string>> Sheets()
    {
        string folder = Path.Combine(DataFolder(), currentLanguage);
        if (sheets != null && loadedFolder == folder)
        {
            return sheets;
        }
        sheets = new Dictionary<string, Dictionary<string, string>>();
        loadedFolder = folder;
        if (Directory.Exists(folder))
        {
            foreach (string file in Directory.GetFiles(folder, "*.txt"))
            {
                sheets[Path.GetFileNameWithoutExtension(file)] = ReadSheet(file);
            }
        }
        return sheets;
    }

    static Dictionary<string, string> ReadSheet(string file)
    {
        var entries = new Dictionary<string, string>();
        foreach (string line in File.ReadAllLines(file))
        {
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
            {
                continue;
            }
            int separator = line.IndexOf('=');
            if (separator <= 0)
            {
                continue;
            }
            entries[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Replace("\\n", "\n");
        }
        return entries;
    }

    static bool TryGet(string key, string sheetTitle, out string text)
    {
        text = null;
        if (key == null)
        {
            return false;
        }
        Dictionary<string, Dictionary<string, string>> all = Sheets();
        if (sheetTitle != null)
        {
            Dictionary<string, string> sheet;
            return all.TryGetValue(sheetTitle, out sheet) && sheet.TryGetValue(key, out text);
        }
        foreach (Dictionary<string, string> sheet in all.Values)
        {
            if (sheet.TryGetValue(key, out text))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>The text of key in any sheet of the current language, else the key itself.</summary>
    public static string Get(string key)
    {
        string text;
        return TryGet(key, null, out text) ? text : key;
    }

    /// <summary>The text of key in the named sheet, else the key itself.</summary>
    public static string Get(string key, string sheetTitle)
    {
        string text;
        return TryGet(key, sheetTitle, out text) ? text : key;
    }

    public static bool Has(string key)
    {
        string text;
        return TryGet(key, null, out text);
    }

    public static bool Has(string key, string sheetTitle)
    {
        string text;
        return TryGet(key, sheetTitle, out text);
    }

    /// <summary>Switches to the language when it has a folder of sheets; true when it did.</summary>
    public static bool SwitchLanguage(string langCode)
    {
        if (string.IsNullOrEmpty(langCode) || !Directory.Exists(Path.Combine(DataFolder(), langCode)))
        {
            return false;
        }
        currentLanguage = langCode;
        return true;
    }
}
