// Stand-in for Unity's services: Debug, Application, PlayerPrefs (a JSON file), JsonUtility (over Newtonsoft.Json), WWW (HttpClient), GUI and attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public enum SystemLanguage { Chinese, English, Japanese, Korean, ChineseSimplified, ChineseTraditional, Unknown }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    // One line on stdout per message, then the registered log callback and EngineHost.Logged.
    public static class Debug
    {
        public static void Log(object m) { Emit(Text(m), "", LogType.Log); }

        public static void LogWarning(object m) { Emit(Text(m), "", LogType.Warning); }

        public static void LogError(object m) { Emit(Text(m), "", LogType.Error); }

        public static void LogException(Exception e) { Emit(e.GetType().Name + ": " + e.Message, e.StackTrace ?? "", LogType.Exception); }

        static string Text(object m) { return m == null ? "Null" : m.ToString(); }

        static void Emit(string message, string stackTrace, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
            try { Application.logHandler?.Invoke(message, stackTrace, type); }
            catch (Exception) { }  // a failing handler must not loop back into the log
            EngineHost.Log(message, stackTrace, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static LogCallback logHandler;

        // One handler slot; null removes it.
        public static void RegisterLogCallback(LogCallback handler) { logHandler = handler; }

        public static void OpenURL(string url) { EngineHost.OpenUrl(url); }

        // Reported to the host; OnApplicationQuit runs at the end of the frame.
        public static void Quit() { EngineHost.Quit(); }

        public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }

        public static SystemLanguage systemLanguage { get { return EngineHost.SystemLanguage; } }

        public static int targetFrameRate { get; set; } = -1;
    }

    // Kept as a JSON object in <persistentDataPath>/PlayerPrefs.json, written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string file;

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null) Load(EngineHost.PersistentDataPath);
                return values;
            }
        }

        internal static void Load(string folder)
        {
            file = Path.Combine(folder, "PlayerPrefs.json");
            values = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) : null;
            values = values ?? new Dictionary<string, string>();
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static string GetString(string key) { return Values.TryGetValue(key, out string v) ? v : ""; }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            string json = JsonConvert.SerializeObject(Values, Formatting.Indented);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, json);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    // Public and [SerializeField] fields only; a class without a parameterless constructor is made uninitialized.
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            NullValueHandling = NullValueHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }

        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, settings); }

        class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return World.SerializedFields(objectType).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (!objectType.IsValueType)
                {
                    contract.CreatorParameters.Clear();
                    contract.OverrideCreator = args => World.New(objectType);
                }
                return contract;
            }
        }
    }

    // Fetches in the background (HTTP GET, POST of raw bytes, or file://); a coroutine yielding it resumes when done.
    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        volatile bool done;
        byte[] data = new byte[0];
        string failure;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, byte[] postData)
        {
            this.url = url;
            Task.Run(() => Fetch(postData));
        }

        async Task Fetch(byte[] postData)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                    data = File.ReadAllBytes(new Uri(url).LocalPath);
                else
                {
                    HttpResponseMessage response;
                    if (postData == null) response = await http.GetAsync(url);
                    else
                    {
                        ByteArrayContent body = new ByteArrayContent(postData);
                        body.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                        response = await http.PostAsync(url, body);
                    }
                    using (response)
                    {
                        data = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e) { failure = e.Message; }
            done = true;
        }

        public string url { get; }

        public bool isDone { get { return done; } }

        public string error { get { return done ? failure : null; } }

        public byte[] bytes { get { return data; } }

        public string text { get { return Encoding.UTF8.GetString(data); } }

        public float progress { get { return done ? 1f : 0f; } }

        public int size { get { return data.Length; } }

        public AssetBundle assetBundle { get { return null; } }

        public void Dispose() { }
    }

    // Immediate-mode GUI is not drawn here.
    public static class GUI
    {
        public static void Label(Rect r, string t, GUIStyle s) { }

        public static void Label(Rect r, string t) { }

        public static bool Toggle(Rect r, bool v, string t) { return v; }
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public class GUIStyleState
    {
        public Color textColor;
    }
}
