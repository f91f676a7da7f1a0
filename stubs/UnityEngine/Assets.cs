// Stand-in for Unity's Resources, PlayerPrefs and JsonUtility. Resources.Load reads text assets from
// the output's Resources/ folder and builds prefabs with the builders the start registers; any other
// asset is a blank placeholder named after its path. PlayerPrefs keeps its values in one file.
// JsonUtility keeps Unity's rules (public and [SerializeField] fields) through Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        /// <summary>The folder that holds the game's Resources (the build copies src/Assets/Resources there).</summary>
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Registers how the prefab at <paramref name="path"/> is built (the stand-in for the prefab file).</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            prefabBuilders[path] = build;
            cache.Remove((path, typeof(GameObject)));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(GameObject));
        }

        public static Object Load(string path, Type type)
        {
            if (path == null)
                return null;
            if (cache.TryGetValue((path, type), out Object found) && found)
                return found;
            Object asset;
            if (type == typeof(TextAsset))
            {
                string file = new[] { ".json", ".txt", ".bytes", "" }.Select(e => Path.Combine(Root, path + e)).FirstOrDefault(File.Exists);
                if (file == null)
                    return null;
                asset = new TextAsset(File.ReadAllText(file));
            }
            else if (type == typeof(GameObject))
            {
                GameObject root = null;
                Func<GameObject> build;
                if (!prefabBuilders.TryGetValue(path, out build))
                    build = () => new GameObject(Path.GetFileName(path));
                Engine.Build(() => root = build(), true);
                asset = root;
            }
            else
                asset = (Object)Activator.CreateInstance(type, true);
            asset.name = type == typeof(GameObject) ? asset.name : Path.GetFileName(path);
            cache[(path, type)] = asset;
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return new T[0];
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        /// <summary>The file that keeps the values (Unity keeps them in the registry or a plist).</summary>
        public static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                return values;
            }
        }

        /// <summary>Drops what is held in memory, so the next read comes from the file (as a new start).</summary>
        public static void Reload()
        {
            values = null;
        }

        public static void SetString(string key, string value) { Values[key] = value; }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out string s) ? s : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void Save()
        {
            if (values == null)
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }
    }

    public static class JsonUtility
    {
        class UnityRules : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return Engine.SerializedFields(objectType).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityRules(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            NullValueHandling = NullValueHandling.Ignore
        };

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            return JsonConvert.DeserializeObject(json, type, settings);
        }

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }
    }
}
