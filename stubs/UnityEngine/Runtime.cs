// Stand-in for Unity's runtime services (UnityEngine): Time, Debug, PlayerPrefs, Application, Screen,
// Input, Resources, the attributes the scripts carry, and EngineHost, the host's handle on the
// player loop (not Unity's API: the example and the tests start, step and feed the game with it).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The host's side of the stand-in: what Unity's player does around the scripts.</summary>
    public static class EngineHost
    {
        /// <summary>The folder holding Scenes/ and Resources/ (the build copies src/Assets there).</summary>
        public static string DataPath = Path.Combine(AppContext.BaseDirectory, "Assets");

        /// <summary>Real seconds a frame should take at least; RunFor and RunUntil sleep the rest.</summary>
        public static float FrameInterval = 1f / 60f;

        /// <summary>Every exception the scripts threw into the loop, logged as Unity logs them.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Every line Debug wrote.</summary>
        public static event Action<LogType, string> Logged;

        internal static void Log(LogType type, string line)
        {
            Console.WriteLine(line);
            var h = Logged;
            if (h != null) h(type, line);
        }

        internal static IEnumerable<Assembly> GameAssemblies()
        {
            try { Assembly.Load("Assembly-CSharp"); } catch (Exception) { }
            var mine = typeof(Object).Assembly.GetName().Name;
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && a.GetReferencedAssemblies().Any(r => r.Name == mine));
        }

        /// <summary>Starts the player afresh: every object gone, [RuntimeInitializeOnLoadMethod]s run, the first scene loaded.</summary>
        public static void Start(string firstScene)
        {
            Engine.Reset();
            SceneManager.Reset();
            SceneFiles.Reset();
            Resources.Reset();
            Input.Reset();
            Time.Reset();
            EventSystems.EventSystem.Reset();
            Exceptions.Clear();
            foreach (var asm in GameAssemblies())
                foreach (var t in asm.GetTypes())
                    foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false))
                        {
                            try { m.Invoke(null, null); }
                            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                        }
            SceneManager.Load(firstScene, LoadSceneMode.Single);
        }

        /// <summary>Runs one frame.</summary>
        public static void Step() { Engine.Frame(); }

        /// <summary>Runs frames until the game clock has advanced by this many seconds.</summary>
        public static void RunFor(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end) Paced();
        }

        /// <summary>Runs frames until the condition holds (true) or the game clock has advanced by the timeout (false).</summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds)
        {
            float end = Time.time + timeoutSeconds;
            while (!condition())
            {
                if (Time.time >= end) return false;
                Paced();
            }
            return true;
        }

        static readonly Stopwatch pace = Stopwatch.StartNew();

        static void Paced()
        {
            double start = pace.Elapsed.TotalSeconds;
            Engine.Frame();
            int rest = (int)((FrameInterval - (pace.Elapsed.TotalSeconds - start)) * 1000);
            Thread.Sleep(Math.Max(rest, 1));
        }

        public static void PointerDown(float x, float y) { Input.Feed(Input.Pointer.Down, x, y); }
        public static void PointerMove(float x, float y) { Input.Feed(Input.Pointer.Move, x, y); }
        public static void PointerUp(float x, float y) { Input.Feed(Input.Pointer.Up, x, y); }
        public static void Key(KeyCode key) { Input.FeedKey(key); }

        /// <summary>The player quits: OnApplicationQuit on every live script.</summary>
        public static void Quit() { Engine.Quit(); }

        /// <summary>The loaded scenes' root objects, for listing.</summary>
        public static IEnumerable<GameObject> Roots { get { return Engine.roots.ToList(); } }

        /// <summary>Where an object is on the screen: a UI object's rect centre, else the main camera's projection.</summary>
        public static Vector2 ScreenPosition(GameObject g) { return EventSystems.EventSystem.ScreenPoint(g); }

        /// <summary>The active, enabled components whose class (or a base class) has this name, in hierarchy order.</summary>
        public static IEnumerable<Component> ActiveComponents(string typeName)
        {
            return Engine.LiveComponents(typeof(Component)).Where(c =>
            {
                for (var t = c.GetType(); t != null; t = t.BaseType) if (t.Name == typeName) return true;
                return false;
            });
        }

        /// <summary>An active object of that name, else an inactive one.</summary>
        public static GameObject FindAny(string name)
        {
            return GameObject.Find(name) ?? Engine.AllObjects().FirstOrDefault(g => g.name == name);
        }

        /// <summary>Types into the object's input field as a person does; false if it has none.</summary>
        public static bool TypeInto(GameObject g, string text)
        {
            var field = g.GetComponent<UI.InputField>();
            if (field == null) return false;
            field.Type(text);
            return true;
        }

        /// <summary>What a person sees of an object: its texts, sprites, and disabled buttons.</summary>
        public static IEnumerable<string> Describe(GameObject g)
        {
            foreach (var c in g.components)
            {
                if (c is UI.Text) yield return "text=\"" + ((UI.Text)c).text + "\"";
                else if (c is TMPro.TMP_Text) yield return "text=\"" + ((TMPro.TMP_Text)c).text + "\"";
                else if (c is UI.InputField) yield return "input=\"" + ((UI.InputField)c).text + "\"";
                else if (c is UI.Image && ((UI.Image)c).sprite != null) yield return "sprite=" + ((UI.Image)c).sprite.name;
                else if (c is SpriteRenderer && ((SpriteRenderer)c).sprite != null) yield return "sprite=" + ((SpriteRenderer)c).sprite.name;
                if (c is UI.Selectable && !((UI.Selectable)c).interactable) yield return "(disabled)";
                if (c is UI.Toggle) yield return ((UI.Toggle)c).isOn ? "(on)" : "(off)";
            }
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { EngineHost.Log(LogType.Log, Str(message)); }
        /// <summary>
        /// The context object is ignored; Unity uses it to link the message to that object in the
        /// editor.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { EngineHost.Log(LogType.Warning, Str(message)); }
        public static void LogError(object message) { EngineHost.Log(LogType.Error, Str(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception e)
        {
            EngineHost.Exceptions.Add(e);
            EngineHost.Log(LogType.Exception, e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }
        static string Str(object o) { return o == null ? "Null" : o.ToString(); }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastReal;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

        internal static void BeginFrame()
        {
            double now = clock.Elapsed.TotalSeconds;
            unscaledDeltaTime = (float)Math.Min(now - lastReal, 1.0 / 3.0);
            lastReal = now;
            deltaTime = unscaledDeltaTime * timeScale;
            time += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            lastReal = clock.Elapsed.TotalSeconds;
            time = 0;
            deltaTime = 0;
            frameCount = 0;
        }
    }

    /// <summary>Kept in a JSON file: the user's data folder, or PlayerPrefs.FilePath where a host sets it.</summary>
    public static class PlayerPrefs
    {
        public static string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Unlight", "PlayerPrefs.json");
        static Dictionary<string, JsonElement> data;
        static string loadedFrom;

        static Dictionary<string, JsonElement> Data
        {
            get
            {
                if (data == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    data = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return data;
            }
        }

        /// <summary>
        /// Every write is saved to the file at once, unlike Unity, which writes to disk on Save or
        /// when the player quits.
        /// </summary>
        static void Put(string key, object v) { Data[key] = JsonSerializer.SerializeToElement(v); Save(); }

        public static bool HasKey(string key) { return Data.ContainsKey(key); }
        public static void SetString(string key, string value) { Put(key, value); }
        public static void SetInt(string key, int value) { Put(key, value); }
        public static void SetFloat(string key, float value) { Put(key, value); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string def) { JsonElement e; return Data.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : def; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        /// <summary>
        /// Ints and floats share the JSON number kind, so reading a float key with GetInt truncates
        /// it (2.7 gives 2), where Unity returns the default for a key stored as another type.
        /// </summary>
        public static int GetInt(string key, int def) { JsonElement e; return Data.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : def; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float def) { JsonElement e; return Data.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : def; }
        public static void DeleteKey(string key) { Data.Remove(key); Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
        }
    }

    public enum RuntimePlatform { WindowsPlayer, OSXPlayer, LinuxPlayer, Android, IPhonePlayer }

    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer, whatever the machine, unlike Unity, which reports the platform it
        /// runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string persistentDataPath { get { return Path.GetDirectoryName(PlayerPrefs.FilePath); } }
        /// <summary>
        /// This only logs the URL, unlike Unity, which opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
        public static bool isQuitting { get; private set; }
        public static void Quit() { isQuitting = true; Debug.Log("Application.Quit"); Engine.Quit(); }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1280 by 720, unlike Unity, which reports the current window or display size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

    /// <summary>Fed by the host: one pointer event a frame, a key press lasts one frame.</summary>
    public static class Input
    {
        internal enum Pointer { Down, Move, Up }
        static readonly Queue<KeyValuePair<Pointer, Vector2>> pointerQueue = new Queue<KeyValuePair<Pointer, Vector2>>();
        static readonly Queue<KeyCode> keyQueue = new Queue<KeyCode>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static bool held, down, up;

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// Only button 0 is fed, so buttons 1 and 2 always read false here, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static bool GetKey(KeyCode key) { return keysDown.Contains(key); }
        /// <summary>
        /// GetKey and GetKeyDown read the same set, so a fed key counts as held for its one frame
        /// only, unlike Unity, where GetKey stays true for as long as the key is held.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        internal static void Feed(Pointer kind, float x, float y) { pointerQueue.Enqueue(new KeyValuePair<Pointer, Vector2>(kind, new Vector2(x, y))); }
        internal static void FeedKey(KeyCode key) { keyQueue.Enqueue(key); }

        internal static void BeginFrame()
        {
            if (pointerQueue.Count > 0)
            {
                var p = pointerQueue.Dequeue();
                mousePosition = p.Value;
                if (p.Key == Pointer.Down) { held = true; down = true; }
                if (p.Key == Pointer.Up) { held = false; up = true; }
            }
            if (keyQueue.Count > 0) keysDown.Add(keyQueue.Dequeue());
        }

        internal static void EndFrame()
        {
            down = false;
            up = false;
            keysDown.Clear();
        }

        internal static void Reset()
        {
            pointerQueue.Clear();
            keyQueue.Clear();
            held = false;
            EndFrame();
        }
    }

    public static class LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public static int NameToLayer(string name)
        {
            int i = names.IndexOf(name);
            if (i >= 0) return i;
            // An unknown name gets a new layer added and returned here, unlike Unity, which
            // returns -1.
            names.Add(name);
            return names.Count - 1;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static string Root { get { return Path.Combine(EngineHost.DataPath, "Resources"); } }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        /// <summary>A TextAsset from Resources/PATH(.json|.txt|.bytes); a prefab template for a component
        /// or GameObject; a blank placeholder for art.</summary>
        public static Object Load(string path, Type type)
        {
            string key = path + ":" + type.Name;
            Object o;
            if (loaded.TryGetValue(key, out o)) return o;
            string file = new[] { ".json", ".txt", ".bytes" }.Select(e => Path.Combine(Root, path + e)).FirstOrDefault(File.Exists);
            string leaf = path.Substring(path.LastIndexOf('/') + 1);
            if (file != null && (type == typeof(TextAsset) || type == typeof(Object)))
            {
                o = new TextAsset(File.ReadAllBytes(file)) { name = leaf };
            }
            else if (type == typeof(TextAsset))
            {
                return null;
            }
            else if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
            {
                var template = Template(path, leaf);
                if (typeof(Component).IsAssignableFrom(type))
                {
                    var c = template.GetComponent(type);
                    if (c == null)
                    {
                        c = Engine.AddComponent(template, type, false);
                        Wiring.Wire(c, null);
                    }
                    o = c;
                }
                else o = template;
            }
            else
            {
                o = (Object)Activator.CreateInstance(type, true);
                o.name = leaf;
            }
            loaded[key] = o;
            return o;
        }

        static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();

        static GameObject Template(string path, string leaf)
        {
            GameObject g;
            if (templates.TryGetValue(path, out g)) return g;
            var specs = SceneFiles.Prefab(path);
            // A path with no prefab file gives an empty object named after the path's last part,
            // where Unity's Resources.Load returns null.
            g = specs == null ? new GameObject(leaf, true) : SceneFiles.Build(specs, true, default(Scene))[0];
            g.name = leaf;
            templates[path] = g;
            return g;
        }

        /// <summary>
        /// This frees nothing and only hands back a new AsyncOperation, unlike Unity, which unloads
        /// assets nothing references any more.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        internal static void Reset()
        {
            loaded.Clear();
            templates.Clear();
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        /// <summary>
        /// oldName is dropped here, unlike Unity, which keeps it on the attribute's oldName
        /// property.
        /// </summary>
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
