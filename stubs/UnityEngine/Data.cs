// Stand-in for the Unity engine (not Unity itself): PlayerPrefs kept in a file, JsonUtility, and Resources
// read from the Resources folder that the build copies next to the program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Store Values => store ??= File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();

        public static int GetInt(string key, int defaultValue = 0) => Values.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) { Values.strings.Remove(key); Values.ints[key] = value; }
        public static void SetString(string key, string value) { Values.ints.Remove(key); Values.strings[key] = value; }
        public static bool HasKey(string key) => Values.ints.ContainsKey(key) || Values.strings.ContainsKey(key);

        public static void DeleteAll()
        {
            store = new Store();
            Save();
        }

        /// <summary>
        /// Only Save and DeleteAll write the file; Unity also saves the preferences when the
        /// application quits, which this stub does not.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Public properties are serialized too, and private SerializeField fields are not, unlike
        /// Unity's JsonUtility, which uses fields only and includes those private ones.
        /// </summary>
        internal static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        /// <summary>A ScriptableObject from PATH.json, an AudioClip where a sound file PATH.* is there; the same object on every call.</summary>
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        static Object Load(string path, Type type)
        {
            if (loaded.TryGetValue((path, type), out var asset)) return asset;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string name = Path.GetFileName(path);
            if (typeof(ScriptableObject).IsAssignableFrom(type) && File.Exists(file + ".json"))
            {
                asset = ScriptableObject.CreateInstance(type);
                asset.name = name;
                using (var doc = JsonDocument.Parse(File.ReadAllText(file + ".json")))
                    foreach (var field in doc.RootElement.EnumerateObject())
                    {
                        // Only public fields are found, so a private SerializeField field named in
                        // the asset JSON is skipped, unlike Unity.
                        FieldInfo f = type.GetField(field.Name);
                        f?.SetValue(asset, Value(f.FieldType, field.Value));
                    }
            }
            else if (type == typeof(AudioClip) && Directory.Exists(Path.GetDirectoryName(file))
                     && Directory.GetFiles(Path.GetDirectoryName(file), name + ".*").Any())
                asset = new AudioClip { name = name };
            loaded[(path, type)] = asset;
            return asset;
        }

        // A reference to another asset is its Resources path.
        static object Value(Type type, JsonElement json)
        {
            if (typeof(Object).IsAssignableFrom(type))
                return json.ValueKind == JsonValueKind.String ? Load(json.GetString(), type) : null;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in json.EnumerateArray()) list.Add(Value(type.GetGenericArguments()[0], item));
                return list;
            }
            return json.Deserialize(type, JsonUtility.options);
        }

        /// <summary>
        /// Any path gives a new empty object named after the path; Unity returns its built-in
        /// asset.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = path;
            return asset;
        }
    }
}
