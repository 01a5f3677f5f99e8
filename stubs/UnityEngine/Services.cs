// Stand-in for Unity's services: Input (state set by the host each frame), Debug, Application,
// Cursor, PlayerPrefs (kept in a JSON file), JsonUtility, WWW (posts at once over HttpClient, which
// honours http_proxy) and the Android bridge, which answers Title's calls as a TV device does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;

namespace UnityEngine
{
    public enum KeyCode { UpArrow, DownArrow, LeftArrow, RightArrow }

    public enum CursorMode { ForceSoftware }

    public static class Input
    {
        public static Vector3 mousePosition;
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static readonly HashSet<int> mouseButtonsDown = new HashSet<int>();
        public static readonly Dictionary<string, float> namedAxes = new Dictionary<string, float>();
        public static readonly HashSet<string> namedButtonsDown = new HashSet<string>();

        // The game controller, read by the OUYA SDK stand-in.
        public static readonly HashSet<int> controllerButtonsHeld = new HashSet<int>();
        public static readonly HashSet<int> controllerButtonsDown = new HashSet<int>();
        public static readonly Dictionary<int, float> controllerAxes = new Dictionary<int, float>();
        public static bool controllerConnected = true;

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return mouseButtonsDown.Contains(button); }
        public static bool GetButtonDown(string buttonName) { return namedButtonsDown.Contains(buttonName); }
        /// <summary>
        /// An axis that was never set reads 0 here, while Unity throws an ArgumentException for an
        /// axis missing from the input settings.
        /// </summary>
        public static float GetAxisRaw(string axisName) { return namedAxes.TryGetValue(axisName, out float v) ? v : 0f; }

        internal static void EndFrame()
        {
            keysDown.Clear();
            mouseButtonsDown.Clear();
            namedButtonsDown.Clear();
            controllerButtonsDown.Clear();
        }
    }

    public static class Debug
    {
        /// <summary>
        /// This is always false here, while Unity returns true in the editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }
        public static void Log(object message) { Runtime.output.WriteLine(message); }
        public static void LogError(object message) { Runtime.output.WriteLine("Error: " + message); }
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class Application
    {
        /// <summary>
        /// This is a fixed string here, while Unity returns the version set in the project's player
        /// settings.
        /// </summary>
        public static string version { get { return "1.0"; } }

        /// <summary>The repository's Assets folder, as in the editor.</summary>
        public static string dataPath
        {
            get
            {
                for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                {
                    if (Directory.Exists(Path.Combine(dir.FullName, "Assets"))) return Path.Combine(dir.FullName, "Assets");
                }
                return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
            }
        }

        public static void Quit()
        {
            Runtime.output.WriteLine("Application.Quit");
            Runtime.quit = true;
        }

        /// <summary>
        /// This only prints the address, while Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Runtime.output.WriteLine("OpenURL: " + url); }
    }

    public static class PlayerPrefs
    {
        private static string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-standin", "PlayerPrefs.json");
        private static Dictionary<string, JsonElement> values;

        /// <summary>The file the preferences live in (tests use their own).</summary>
        public static string path
        {
            get { return file; }
            set { file = value; values = null; }
        }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(file)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, JsonSerializer.SerializeToElement(value)); }
        public static void SetString(string key, string value) { Set(key, JsonSerializer.SerializeToElement(value)); }

        /// <summary>
        /// Each set rewrites the whole file at once, while Unity writes to disk on PlayerPrefs.Save
        /// or on quitting.
        /// </summary>
        private static void Set(string key, JsonElement value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonSerializer.Serialize(values));
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// This serializes public properties as well as public fields and skips private
        /// [SerializeField] fields, unlike Unity's JsonUtility, which writes only serialized
        /// fields.
        /// </summary>
        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }

        public static T FromJson<T>(string json)
        {
            try { return JsonSerializer.Deserialize<T>(json, options); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
        }
    }

    /// <summary>Posts when made and waits for the answer, so it is done at once.</summary>
    public class WWW : CustomYieldInstruction
    {
        public string text { get; private set; }
        public bool isDone { get; private set; }

        /// <summary>
        /// The constructor blocks for up to five seconds, while Unity's WWW loads in the
        /// background; a failed post only leaves text empty.
        /// </summary>
        public WWW(string url, byte[] postData)
        {
            try
            {
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) })
                {
                    HttpResponseMessage response = client.PostAsync(url, new ByteArrayContent(postData)).Result;
                    text = response.IsSuccessStatusCode ? response.Content.ReadAsStringAsync().Result : "";
                }
            }
            catch (Exception)
            {
                // An unreachable server leaves the answer empty, as in Unity.
                text = "";
            }
            isDone = true;
        }

        public override bool keepWaiting { get { return !isDone; } }
    }

    /// <summary>Answers the Android calls the game makes with a TV device's values.</summary>
    public class AndroidJavaObject
    {
        private static readonly Dictionary<string, object> statics = new Dictionary<string, object>
        {
            { "com.unity3d.player.UnityPlayer.currentActivity", new AndroidJavaObject("android.app.Activity") },
            { "android.content.Context.UI_MODE_SERVICE", new AndroidJavaObject("java.lang.String", "uimode") },
            { "android.content.res.Configuration.UI_MODE_TYPE_TELEVISION", 4 },
        };

        protected readonly string className;
        private readonly object value;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            value = args.Length > 0 ? args[0] : null;
        }

        public T GetStatic<T>(string fieldName) { return (T)statics[className + "." + fieldName]; }

        public T Call<T>(string methodName, params object[] args)
        {
            if (className == "android.app.Activity" && methodName == "getSystemService" && ((AndroidJavaObject)args[0]).value as string == "uimode")
                return (T)(object)new AndroidJavaObject("android.app.UiModeManager");
            if (className == "android.app.UiModeManager" && methodName == "getCurrentModeType")
                return (T)(object)4;
            throw new InvalidOperationException("No Java method " + className + "." + methodName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
