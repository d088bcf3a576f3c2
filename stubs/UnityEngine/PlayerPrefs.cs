// Stand-in for UnityEngine's PlayerPrefs (the Unity engine is not here): kept in memory and written
// to PlayerPrefs.json under the persistent data path on Save (and when the game quits).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store store;

        private static string FilePath
        {
            get { return Path.Combine(EngineHost.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Store Prefs
        {
            get
            {
                if (store == null)
                {
                    // Unity's PlayerPrefs keeps its stored preferences itself; this stub instead
                    // reads the JSON file on the first access after startup or after Reload, and
                    // starts empty when no file exists yet.
                    store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
                }
                return store;
            }
        }

        internal static void Reload()
        {
            store = null;
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Prefs.ints.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Prefs.floats.TryGetValue(key, out float value) ? value : defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            return Prefs.strings.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Remove(key);
            Prefs.ints[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            Remove(key);
            Prefs.floats[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Remove(key);
            Prefs.strings[key] = value ?? "";
        }

        private static void Remove(string key)
        {
            Prefs.ints.Remove(key);
            Prefs.floats.Remove(key);
            Prefs.strings.Remove(key);
        }

        public static void Save()
        {
            Directory.CreateDirectory(EngineHost.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs, new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        }
    }
}
