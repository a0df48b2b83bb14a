// Stand-in for the game engine (UnityEngine): PlayerPrefs kept in a file (its path from the environment
// variable GAME_PREFS_FILE, default game-data/prefs.json) and Resources.Load of the text assets and the
// plain-text prefabs under the build's Resources folder (copied from src/Resources).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Keeps prefs in a dictionary that is read from FilePath on first use and forgotten by Reload.
    /// Each value is stored as a type tag and a colon before its text, so SetInt("n", 5) stores
    /// "i:5", and GetString("n") finds no "s" tag and gives its default. Resources.Load keeps each
    /// path's asset for later calls and tries .txt before .prefab. A prefab's "@" fields are filled
    /// only after all of its lines are read, so they may name a child declared further down.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        public static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_PREFS_FILE");
                return string.IsNullOrEmpty(path) ? Path.Combine("game-data", "prefs.json") : path;
            }
        }

        internal static void Reload() { values = null; }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static void Save()
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            Directory.CreateDirectory(dir);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
        }

        /// <summary>
        /// Writes the whole file on every Set, as DeleteAll also does, whereas Unity keeps changes
        /// in memory until Save is called or the application quits.
        /// </summary>
        private static void Set(string key, string tagged) { Values[key] = tagged; Save(); }
        private static string Get(string key, char type)
        {
            string v;
            return Values.TryGetValue(key, out v) && v.Length >= 2 && v[0] == type ? v.Substring(2) : null;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void SetInt(string key, int value) { Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s:" + value); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            int v;
            return int.TryParse(Get(key, 'i'), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>Resources.Load: "X" finds Resources/X.txt (a TextAsset) or Resources/X.prefab, a plain-text prefab:
    /// lines "component TypeName", "field = value" (for the last component; "@Child" is that child's component of the
    /// field's type) and "child Name" (a child object of the root that takes the following components); '#' starts a
    /// comment.</summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path)
        {
            Object asset;
            if (loaded.TryGetValue(path, out asset)) return asset;
            string file = Path.Combine(Folder, path);
            if (File.Exists(file + ".txt")) asset = new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file + ".txt") };
            else if (File.Exists(file + ".prefab")) asset = ReadPrefab(Path.GetFileName(path), File.ReadAllLines(file + ".prefab"));
            else return null;
            loaded[path] = asset;
            return asset;
        }

        private static GameObject ReadPrefab(string name, string[] lines)
        {
            bool was = Engine.CreatingAssets;
            Engine.CreatingAssets = true;
            try
            {
                GameObject root = new GameObject(name);
                GameObject current = root;
                Component component = null;
                List<KeyValuePair<Component, string[]>> links = new List<KeyValuePair<Component, string[]>>();
                foreach (string raw in lines)
                {
                    string line = raw.Trim();
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    if (line.StartsWith("child "))
                    {
                        current = new GameObject(line.Substring(6).Trim());
                        current.transform.SetParent(root.transform, false);
                        component = null;
                    }
                    else if (line.StartsWith("component "))
                    {
                        component = current.AddComponent(FindType(line.Substring(10).Trim()));
                    }
                    else
                    {
                        int eq = line.IndexOf('=');
                        string field = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
                        if (value.StartsWith("@")) links.Add(new KeyValuePair<Component, string[]>(component, new[] { field, value.Substring(1) }));
                        else SetField(component, field, value);
                    }
                }
                foreach (KeyValuePair<Component, string[]> link in links)
                {
                    FieldInfo f = link.Key.GetType().GetField(link.Value[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    f.SetValue(link.Key, root.transform.Find(link.Value[1]).GetComponent(f.FieldType));
                }
                return root;
            }
            finally { Engine.CreatingAssets = was; }
        }

        internal static Type FindType(string typeName)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(typeName) ?? a.GetType("UnityEngine." + typeName);
                if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
            }
            throw new InvalidOperationException("No component type " + typeName);
        }

        private static void SetField(object target, string field, string text)
        {
            FieldInfo f = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f == null) throw new InvalidOperationException(target.GetType().Name + " has no field " + field);
            f.SetValue(target, Parse(f.FieldType, text));
        }

        private static object Parse(Type type, string text)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            if (type.IsEnum) return Enum.Parse(type, text);
            if (type == typeof(string)) return text;
            return Convert.ChangeType(text, type, inv);
        }
    }
}
