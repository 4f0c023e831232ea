// Stand-in for UnityEngine (runtime services): Time, Input, Screen, Application, PlayerPrefs, Resources, Debug,
// coroutine yield instructions, AsyncOperation and SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        internal static bool down, up;
        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Only button 0 is ever reported, and only from the down and up flags; Unity's Input
        /// reports the other mouse buttons too.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
    }

    public static class Screen
    {
        public static int width => Host.screenWidth;
        public static int height => Host.screenHeight;
    }

    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, LinuxPlayer = 13 }

    public static class Application
    {
        public static string persistentDataPath
        {
            get { var p = Host.PersistentDataPath; Directory.CreateDirectory(p); return p; }
        }
        /// <summary>
        /// Always LinuxPlayer, whatever the machine; Unity gives the platform the player actually
        /// runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static void Quit()
        {
            // Only sets a flag and logs, so the process keeps running; a Unity player closes the
            // application.
            Host.QuitRequested = true;
            Debug.Log("Application.Quit");
        }
    }

    public static class Debug
    {
        static string Text(object message) => message == null ? "Null" : message.ToString();
        public static void Log(object message) => Host.Write(Text(message));
        /// <summary>
        /// Unity logs this at error level without adding text; here the level shows only as the
        /// "Error: " prefix.
        /// </summary>
        public static void LogError(object message) => Host.Write("Error: " + Text(message));
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, int> data;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, int> Data => data ??= File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, int>()
            : new Dictionary<string, int>();

        public static int GetInt(string key) => Data.TryGetValue(key, out var v) ? v : 0;
        public static void SetInt(string key, int value)
        {
            Data[key] = value;
            // Every SetInt rewrites the whole file at once; Unity's PlayerPrefs keeps changes in
            // memory until Save or quit.
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(data, Formatting.Indented));
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly JsonSerializerSettings json = new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            Converters = { new AssetConverter() },
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            if (Host.resources.TryGetValue(path, out var asset) || cache.TryGetValue(path, out asset))
                return type.IsInstanceOfType(asset) ? asset : null;
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var name = Path.GetFileName(path);
            Object result = null;
            if (File.Exists(file + ".txt") && type.IsAssignableFrom(typeof(TextAsset)))
                result = new TextAsset(File.ReadAllText(file + ".txt")) { name = name };
            else if (File.Exists(file + ".json") && typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var so = ScriptableObject.CreateInstance(type);
                so.name = name;
                cache[path] = so;   // before populating, so self references resolve
                JsonConvert.PopulateObject(File.ReadAllText(file + ".json"), so, json);
                result = so;
            }
            if (result != null) cache[path] = result;
            return result;
        }

        // the engine's built-in assets (Arial.ttf): one shared object per path, named after its file
        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            if (!cache.TryGetValue("builtin:" + path, out var asset))
                cache["builtin:" + path] = asset = (Object)Activator.CreateInstance(typeof(T), Path.GetFileNameWithoutExtension(path));
            return asset as T;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var folder = path.TrimEnd('/');
            // Lists only assets held in Host.resources, never the .txt or .json files that Load
            // reads from disk; Unity's LoadAll returns every asset under the folder.
            return Host.resources
                .Where(kv => folder.Length == 0 || kv.Key == folder || kv.Key.StartsWith(folder + "/"))
                .Select(kv => kv.Value).OfType<T>().ToArray();
        }

        // Unity's serialization rules for JSON data: public or [SerializeField] fields, no properties.
        sealed class FieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var list = new List<MemberInfo>();
                for (var t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                    list.AddRange(Cloner.Fields(t));
                return list;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        // Object fields: a string is a Resources path, an object is a new asset (e.g. a nested ScriptableObject) filled in place.
        sealed class AssetConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);
            public override bool CanWrite => false;
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                if (reader.TokenType == JsonToken.String) return Load((string)reader.Value, objectType);
                var o = typeof(ScriptableObject).IsAssignableFrom(objectType)
                    ? ScriptableObject.CreateInstance(objectType) : Activator.CreateInstance(objectType, true);
                serializer.Populate(reader, o);
                return o;
            }
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine
    {
        internal readonly Stack<System.Collections.IEnumerator> stack = new Stack<System.Collections.IEnumerator>();
        internal MonoBehaviour owner;
        internal bool done;
        internal object waitFor;
        internal float waitUntil = -1;
        internal int lastFrame;
    }

    public class AsyncOperation
    {
        internal int sceneIndex;
        public float progress { get; private set; }
        public bool isDone { get; private set; }
        public bool allowSceneActivation { get; set; } = true;

        internal void Step()
        {
            if (progress < 0.9f) { progress = Math.Min(0.9f, progress + 0.3f); return; }
            if (!allowSceneActivation) return;
            Host.operations.Remove(this);
            try { Host.LoadScene(sceneIndex); }
            finally { progress = 1; isDone = true; }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation { sceneIndex = sceneBuildIndex };
            Host.LoadSceneAsync(op);
            return op;
        }
    }
}
