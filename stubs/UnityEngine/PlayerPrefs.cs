// Stand-in for the Unity engine's PlayerPrefs: a key/value store (int, float, string) kept in
// memory and written to PlayerPrefs.json under Application.persistentDataPath on Save(). It is
// read from that file on first use, and read again when persistentDataPath changes (tests point
// QUARAVIO_DATA_PATH at a folder of their own).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each value in a dictionary keyed by name and tagged with its type, loaded from a JSON
    /// file the first time it is used, and writes the dictionary back as indented JSON only when
    /// Save is called. Unity instead keeps prefs in the platform's own store and also writes them
    /// when the application quits, which this stub does not.
    /// </summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.json";

        static Dictionary<string, Entry> entries;
        static string loadedFrom;

        class Entry
        {
            public string Type { get; set; }
            public string Value { get; set; }
        }

        static Dictionary<string, Entry> Store
        {
            get
            {
                string folder = Application.persistentDataPath;
                if (entries == null || loadedFrom != folder)
                {
                    loadedFrom = folder;
                    entries = new Dictionary<string, Entry>();
                    string file = Path.Combine(folder, FileName);
                    if (File.Exists(file))
                    {
                        try
                        {
                            entries = JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(file)) ?? entries;
                        }
                        catch (JsonException e)
                        {
                            Debug.LogWarning("PlayerPrefs: cannot read " + file + ": " + e.Message);
                        }
                    }
                }
                return entries;
            }
        }

        static void Set(string key, string type, string value)
        {
            Store[key] = new Entry { Type = type, Value = value };
        }

        static string Get(string key, string type)
        {
            return Store.TryGetValue(key, out Entry entry) && entry.Type == type ? entry.Value : null;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            string value = Get(key, "int");
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static float GetFloat(string key, float defaultValue)
        {
            string value = Get(key, "float");
            return value == null ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
        }

        public static void SetString(string key, string value)
        {
            Set(key, "string", value ?? string.Empty);
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key, "string") ?? defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Store.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Store.Remove(key);
        }

        public static void DeleteAll()
        {
            Store.Clear();
        }

        public static void Save()
        {
            string file = Path.Combine(Application.persistentDataPath, FileName);
            File.WriteAllText(file, JsonSerializer.Serialize(Store, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
