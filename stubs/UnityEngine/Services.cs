// Stand-in for UnityEngine's services: Application, PlayerPrefs (a JSON file), Resources (TextAssets from a
// Resources folder on disk), TextAsset, Debug (to a settable sink), Input/Touch/KeyCode (state set by the host),
// Screen, Cursor, and the inspector/serialization attributes src uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Static state that the host drives through Host.onReset and Host.endOfFrame. Handlers added
    /// in static constructors restore the quit flag, cached prefs, input and cursor state between
    /// runs. At the end of each frame the held keys are copied into the previous-frame set that
    /// GetKeyDown and GetKeyUp compare against. PlayerPrefs and Resources resolve their folders
    /// lazily from settable paths and cache what they find.
    /// </summary>
    public static class Application
    {
        static string _persistentDataPath;
        static Application() { Host.onReset += () => isQuitting = false; }

        /// Set by the host; default: "persistent" under the current directory. Created on demand.
        public static string persistentDataPath
        {
            get
            {
                var p = _persistentDataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "persistent");
                Directory.CreateDirectory(p);
                return p;
            }
            set => _persistentDataPath = value;
        }
        public static string version { get; set; } = "1.0";
        public static bool isQuitting { get; private set; }
        /// <summary>
        /// Unity's Quit ends the player and is ignored in the editor; here it only sets isQuitting
        /// and logs, so play goes on.
        /// </summary>
        public static void Quit() { isQuitting = true; Debug.Log("Application.Quit()"); }
        /// <summary>
        /// Unity opens the URL with the system's handler; this only logs it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
    }

    /// Kept in persistentDataPath/PlayerPrefs.json; loaded lazily, reloaded when the path changes, written on each change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> _data;
        static string _file;
        static PlayerPrefs() { Host.onReset += () => _data = null; }

        static Dictionary<string, object> Data
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (_data != null && file == _file) return _data;
                _file = file;
                _data = new Dictionary<string, object>();
                if (File.Exists(file))
                    foreach (var p in JObject.Parse(File.ReadAllText(file)).Properties())
                        _data[p.Name] = p.Value.Type == JTokenType.Integer ? (int)p.Value
                            : p.Value.Type == JTokenType.Float ? (float)p.Value : (object)(string)p.Value;
                return _data;
            }
        }

        static T Get<T>(string key, T defaultValue) => Data.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        static void Set(string key, object value) { Data[key] = value; Save(); }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }
        public static void Save()
        {
            var data = Data;
            File.WriteAllText(_file, JsonConvert.SerializeObject(data, Formatting.Indented));
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }

    /// Loads TextAssets from files under rootFolder (any extension, path given without it); no other assets.
    public static class Resources
    {
        static string _rootFolder;

        /// Set by the host; default: the "Resources" folder next to Game.csproj, found by walking up from the
        /// current directory and from the app's base directory.
        public static string rootFolder
        {
            get
            {
                if (_rootFolder != null) return _rootFolder;
                foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "Resources")) && File.Exists(Path.Combine(d.FullName, "Game.csproj")))
                            return _rootFolder = Path.Combine(d.FullName, "Resources");
                return null;
            }
            set => _rootFolder = value;
        }

        public static T Load<T>(string path) where T : Object => Find<T>(path, false).FirstOrDefault();
        public static T[] LoadAll<T>(string path) where T : Object => Find<T>(path, true).ToArray();
        /// <summary>
        /// Unity frees unreferenced assets over later frames; this frees nothing and returns an
        /// operation that has already finished.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }

        static IEnumerable<T> Find<T>(string path, bool all) where T : Object
        {
            path = (path ?? "").Replace('\\', '/').Trim('/');
            bool Match(string rel) => string.Equals(rel, path, StringComparison.OrdinalIgnoreCase)
                || all && (path == "" || rel.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase));
            var root = rootFolder;
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset)) || root == null || !Directory.Exists(root)) yield break;
            foreach (var file in Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                var rel = Path.ChangeExtension(Path.GetRelativePath(root, file), null).Replace('\\', '/');
                if (file.EndsWith(".meta") || !Match(rel)) continue;
                yield return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = rel.Substring(rel.LastIndexOf('/') + 1) };
            }
        }
    }

    /// Writes to the settable sink (default Console.WriteLine); warnings and errors get a prefix.
    public static class Debug
    {
        public static Action<string> sink = Console.WriteLine;
        static string Text(object message) => message == null ? "Null" : message.ToString();

        public static void Log(object message) => sink?.Invoke(Text(message));
        /// <summary>
        /// The context object is ignored, whereas Unity uses it to link the console entry to that
        /// object.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => sink?.Invoke("Warning: " + Text(message));
        public static void LogError(object message) => sink?.Invoke("Error: " + Text(message));
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
    }

    /// State set by the host (SetKey, SetMouseButton, mousePosition, touches); Down/Up compare with the previous frame.
    public static class Input
    {
        static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _heldBefore = new HashSet<KeyCode>();
        static Touch[] _touches = new Touch[0];

        static Input()
        {
            Host.endOfFrame += () => { _heldBefore.Clear(); _heldBefore.UnionWith(_held); };
            Host.onReset += () =>
            {
                _held.Clear(); _heldBefore.Clear();
                _touches = new Touch[0];
                mousePosition = Vector3.zero;
            };
        }

        public static Vector3 mousePosition { get; set; }
        public static void SetKey(KeyCode key, bool down) { if (down) _held.Add(key); else _held.Remove(key); }
        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);

        public static bool GetKey(KeyCode key) => _held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _held.Contains(key) && !_heldBefore.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !_held.Contains(key) && _heldBefore.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static bool anyKey => _held.Count > 0;

        public static Touch[] touches { get => (Touch[])_touches.Clone(); set => _touches = value ?? new Touch[0]; }
        public static int touchCount => _touches.Length;
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift = 304,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    /// Set by the host; default a 1080x1920 portrait phone.
    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 326f;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        static Cursor() { Host.onReset += () => { visible = true; lockState = CursorLockMode.None; }; }
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    // Attributes (inspector hints; SerializeField is honoured by JsonUtility).
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public class RangeAttribute : Attribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public class TooltipAttribute : Attribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    public class TextAreaAttribute : Attribute { }
    public class ContextMenu : Attribute { public readonly string menuItem; public ContextMenu(string itemName) { menuItem = itemName; } }
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    public sealed class ExecuteInEditMode : Attribute { }
    public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
}

namespace UnityEngine.Serialization { }
