// Stand-in for Unity's scene loading (UnityEngine.SceneManagement) and for what Unity reads from a
// scene or prefab: scenes are read from Assets/Scenes/NAME.json (objects, their components, array
// lengths and values); the serialized fields that the file leaves empty are wired with new children
// and blank assets (Wiring below).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal SceneRecord rec;
        internal Scene(SceneRecord rec) { this.rec = rec; }
        public string name { get { return rec == null ? null : rec.name; } }
        public bool isLoaded { get { return rec != null && rec.loaded; } }
        public bool IsValid() { return rec != null; }
        public GameObject[] GetRootGameObjects() { var r = rec; return Engine.roots.Where(g => g.sceneField.rec == r).ToArray(); }
        public bool Equals(Scene o) { return rec == o.rec; }
        public override bool Equals(object o) { return o is Scene && Equals((Scene)o); }
        public override int GetHashCode() { return rec == null ? 0 : rec.GetHashCode(); }
    }

    internal class SceneRecord
    {
        public string name;
        public bool loaded;
    }

    public static class SceneManager
    {
        static readonly List<SceneRecord> scenes = new List<SceneRecord>();
        static readonly List<KeyValuePair<string, LoadSceneMode>> pending = new List<KeyValuePair<string, LoadSceneMode>>();
        static SceneRecord active;

        public static Scene GetActiveScene() { return new Scene(active); }
        public static bool SetActiveScene(Scene s) { if (!s.isLoaded) return false; active = s.rec; return true; }
        public static int sceneCount { get { return scenes.Count; } }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(scenes.FirstOrDefault(s => s.name == name));
        }

        /// <summary>As in Unity, the scene is loaded at the start of the next frame.</summary>
        public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }

        public static void LoadScene(string name, LoadSceneMode mode)
        {
            pending.Add(new KeyValuePair<string, LoadSceneMode>(name, mode));
        }

        /// <summary>
        /// Unity loads over several frames, but here the whole load happens in the next
        /// ProcessPending call. The operation counts as done once no equal name-and-mode request is
        /// left in the queue, so a scene that has no file also ends as done, with only the logged
        /// error.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadScene(name, mode);
            var key = pending[pending.Count - 1];
            return new AsyncOperation { doneCheck = () => !pending.Contains(key) };
        }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(string name)
        {
            var rec = scenes.FirstOrDefault(s => s.name == name);
            if (rec == null) return false;
            if (scenes.Count == 1)
            {
                Debug.LogError("Unloading the last loaded scene " + name + " is not supported");
                return false;
            }
            foreach (var g in Engine.roots.Where(r => r.sceneField.rec == rec).ToList()) Engine.DestroyNow(g);
            rec.loaded = false;
            scenes.Remove(rec);
            if (active == rec) active = scenes.FirstOrDefault();
            return true;
        }

        /// <summary>
        /// The scene is unloaded at once, inside this call, not over later frames as in Unity. An
        /// operation is returned even when no scene has that name or the unload is refused.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string name)
        {
#pragma warning disable 618
            UnloadScene(name);
#pragma warning restore 618
            return new AsyncOperation();
        }

        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var p = pending[0];
                if (File.Exists(Path.Combine(SceneFiles.ScenesPath, p.Key + ".json"))) Load(p.Key, p.Value);
                else Debug.LogError("Scene '" + p.Key + "' couldn't be loaded because it has not been added to the build settings");
                pending.RemoveAt(0);
            }
        }

        internal static void Load(string name, LoadSceneMode mode)
        {
            var file = SceneFiles.Read(name);
            if (mode == LoadSceneMode.Single)
            {
                foreach (var g in Engine.roots.Where(r => !r.sceneField.Equals(Engine.dontDestroyScene)).ToList()) Engine.DestroyNow(g);
                foreach (var s in scenes) s.loaded = false;
                scenes.Clear();
            }
            var rec = new SceneRecord { name = name, loaded = true };
            scenes.Add(rec);
            if (active == null || mode == LoadSceneMode.Single) active = rec;
            // a prefab's objects (the one naming it and those under it) are templates, not scene objects
            var names = new HashSet<string>();
            var templates = new HashSet<ObjectSpec>();
            foreach (var o in file.Where(o => o.prefab != null || (o.parent != null && names.Contains(o.parent)))) { names.Add(o.name); templates.Add(o); }
            SceneFiles.Build(file.Where(o => !templates.Contains(o)).ToList(), false, new Scene(rec));
        }

        internal static void Reset()
        {
            scenes.Clear();
            pending.Clear();
            active = null;
            Engine.dontDestroyScene = new Scene(new SceneRecord { name = "DontDestroyOnLoad", loaded = true });
        }
    }
}

namespace UnityEngine
{
    /// <summary>One object of a scene file.</summary>
    internal class ObjectSpec
    {
        public string name, parent, prefab, tag;
        public bool active = true;
        public int layer;
        public List<string> components = new List<string>();
        public Dictionary<string, int> arrays = new Dictionary<string, int>();
        public Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();
        public Dictionary<string, List<string>> triggers = new Dictionary<string, List<string>>();
    }

    internal static class SceneFiles
    {
        static Dictionary<string, List<ObjectSpec>> prefabs;
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static string ScenesPath { get { return Path.Combine(EngineHost.DataPath, "Scenes"); } }

        internal static List<ObjectSpec> Read(string name)
        {
            string path = Path.Combine(ScenesPath, name + ".json");
            if (!File.Exists(path)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded: " + path + " is missing");
            return Parse(File.ReadAllText(path));
        }

        static List<ObjectSpec> Parse(string json)
        {
            var list = new List<ObjectSpec>();
            using (var doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
            {
                foreach (var o in doc.RootElement.GetProperty("objects").EnumerateArray())
                {
                    var s = new ObjectSpec();
                    foreach (var p in o.EnumerateObject())
                    {
                        switch (p.Name)
                        {
                            case "name": s.name = p.Value.GetString(); break;
                            case "parent": s.parent = p.Value.GetString(); break;
                            case "prefab": s.prefab = p.Value.GetString(); break;
                            case "tag": s.tag = p.Value.GetString(); break;
                            case "layer": s.layer = p.Value.GetInt32(); break;
                            case "active": s.active = p.Value.GetBoolean(); break;
                            case "components": s.components = p.Value.EnumerateArray().Select(e => e.GetString()).ToList(); break;
                            case "arrays": foreach (var a in p.Value.EnumerateObject()) s.arrays[a.Name] = a.Value.GetInt32(); break;
                            case "values": foreach (var a in p.Value.EnumerateObject()) s.values[a.Name] = a.Value.Clone(); break;
                            case "triggers":
                                foreach (var a in p.Value.EnumerateObject()) s.triggers[a.Name] = a.Value.EnumerateArray().Select(e => e.GetString()).ToList();
                                break;
                        }
                    }
                    list.Add(s);
                }
            }
            return list;
        }

        /// <summary>The prefab of a Resources path: an object with "prefab": PATH in any scene file, with its children.</summary>
        internal static List<ObjectSpec> Prefab(string path)
        {
            if (prefabs == null)
            {
                prefabs = new Dictionary<string, List<ObjectSpec>>();
                if (Directory.Exists(ScenesPath))
                {
                    foreach (var f in Directory.GetFiles(ScenesPath, "*.json").OrderBy(f => f))
                    {
                        var specs = Parse(File.ReadAllText(f));
                        foreach (var root in specs.Where(s => s.prefab != null))
                        {
                            var members = new List<ObjectSpec> { root };
                            foreach (var s in specs)
                                if (!members.Contains(s) && s.parent != null && members.Any(m => m.name == s.parent)) members.Add(s);
                            prefabs[root.prefab] = members;
                        }
                    }
                }
            }
            List<ObjectSpec> found;
            return prefabs.TryGetValue(path, out found) ? found : null;
        }

        internal static Type FindType(string name)
        {
            Type t;
            if (types.TryGetValue(name, out t)) return t;
            foreach (var asm in EngineHost.GameAssemblies().Concat(new[] { typeof(Object).Assembly }))
            {
                t = asm.GetType(name) ?? asm.GetTypes().FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
                if (t != null) break;
            }
            if (t == null) throw new ArgumentException("No component type named " + name);
            types[name] = t;
            return t;
        }

        /// <summary>Builds the objects; a scene's are then activated, a prefab's stay templates.</summary>
        internal static List<GameObject> Build(List<ObjectSpec> specs, bool asAsset, Scene scene)
        {
            var made = new List<KeyValuePair<ObjectSpec, GameObject>>();
            var byName = new Dictionary<string, GameObject>();
            Engine.building++;
            try
            {
                foreach (var s in specs)
                {
                    var g = new GameObject(s.name, asAsset);
                    if (!asAsset) g.sceneField = scene;
                    g.activeSelfField = s.active;
                    g.layer = s.layer;
                    if (s.tag != null) g.tag = s.tag;
                    if (s.parent != null)
                    {
                        GameObject p;
                        if (!byName.TryGetValue(s.parent, out p)) throw new ArgumentException("Parent " + s.parent + " of " + s.name + " is not defined before it");
                        g.transform.SetParent(p.transform, false);
                    }
                    byName[s.name] = g;
                    made.Add(new KeyValuePair<ObjectSpec, GameObject>(s, g));
                    foreach (var c in s.components) Engine.AddComponent(g, FindType(c), false);
                    var anim = g.GetComponent<Animator>();
                    if (anim != null) foreach (var t in s.triggers) anim.events[t.Key] = t.Value;
                }
                foreach (var m in made)
                    foreach (var v in m.Key.values) Wiring.SetValue(m.Value, v.Key, v.Value, byName);
                foreach (var m in made)
                    foreach (var c in m.Value.components.ToList()) Wiring.Wire(c, m.Key.arrays);
            }
            finally { Engine.building--; }
            var result = made.Select(m => m.Value).ToList();
            if (!asAsset)
                foreach (var g in result.Where(g => g.transform.parent == null)) Engine.ActivityChanged(g, false);
            return result;
        }

        internal static void Reset() { prefabs = null; }
    }

    /// <summary>What Unity reads from a scene, for the fields that the scene file does not give.</summary>
    internal static class Wiring
    {
        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        static bool IsAsset(Type t)
        {
            return typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject) && !t.IsAbstract;
        }

        static bool IsPlainSerializable(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false) && !Engine.IsStandIn(t)
                && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static Type Concrete(Type t)
        {
            if (!t.IsAbstract) return t;
            if (t == typeof(UI.Graphic) || t == typeof(UI.MaskableGraphic)) return typeof(UI.Image);
            if (t == typeof(TMPro.TMP_Text)) return typeof(TMPro.TextMeshProUGUI);
            return null;
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && !Engine.IsStandIn(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (IsSerialized(f)) yield return f;
        }

        internal static void Wire(Component c, Dictionary<string, int> arrays)
        {
            if (c == null || Engine.IsStandIn(c.GetType())) return;
            WireFields(c, c.GetType().Name, c.go, arrays);
        }

        static void WireFields(object target, string typeName, GameObject owner, Dictionary<string, int> arrays)
        {
            foreach (var f in Fields(target.GetType()))
            {
                object cur = f.GetValue(target);
                Type ft = f.FieldType;
                if (ft == typeof(string)) { if (cur == null) f.SetValue(target, ""); continue; }
                if (ft.IsArray || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    if (cur != null && ((IList)cur).Count > 0) continue;
                    int n;
                    if (arrays == null || !arrays.TryGetValue(typeName + "." + f.Name, out n)) n = 0;
                    Type et = ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0];
                    IList list = ft.IsArray ? (IList)Array.CreateInstance(et, n) : (IList)Activator.CreateInstance(ft);
                    for (int i = 0; i < n; i++)
                    {
                        object e = Make(et, f.Name + "[" + i + "]", owner, arrays);
                        if (ft.IsArray) list[i] = e; else list.Add(e);
                    }
                    f.SetValue(target, list);
                    continue;
                }
                // A reference to a destroyed object counts as empty here and is refilled, whereas
                // in Unity the field would keep pointing at the destroyed object.
                if (cur != null && !(cur is Object && ((Object)cur).destroyed)) continue;
                object made = Make(ft, f.Name, owner, arrays);
                if (made != null) f.SetValue(target, made);
            }
        }

        /// <summary>The owner's child of that name (the scene file's, else a new one).</summary>
        static GameObject Child(GameObject owner, string name)
        {
            var found = owner.transform.Find(name);
            if (found != null) return found.gameObject;
            var child = new GameObject(name, owner.isAsset);
            child.transform.SetParent(owner.transform, false);
            return child;
        }

        static object Make(Type t, string name, GameObject owner, Dictionary<string, int> arrays)
        {
            if (t == typeof(string)) return "";
            // Unity leaves an unassigned GameObject or component reference null, but here it is
            // filled. A Transform or RectTransform field gets a child named after the field.
            // Another component type first takes that component from the owner or an ancestor.
            // Failing that, a child of that name gets the component, which is then wired in turn.
            // An abstract Graphic becomes an Image and TMP_Text a TextMeshProUGUI; any other
            // abstract type leaves the field null.
            if (t == typeof(GameObject) || t.IsSubclassOf(typeof(Component)))
            {
                if (t == typeof(Transform) || t == typeof(RectTransform))
                {
                    return Child(owner, name).transform; // a place of its own (every object has a transform)
                }
                if (t != typeof(GameObject))
                {
                    for (var a = owner.transform; a != null; a = a.parent)
                    {
                        var found = a.gameObject.GetComponent(t);
                        if (found != null) return found;
                    }
                    t = Concrete(t);
                    if (t == null) return null;
                }
                var child = Child(owner, name);
                if (t == typeof(GameObject)) return child;
                var comp = child.GetComponent(t) ?? Engine.AddComponent(child, t, false);
                Wire(comp, arrays);
                return comp;
            }
            // An unassigned asset reference (a non-abstract Object that is neither a component nor
            // a GameObject) would be null in Unity; here it gets a new blank instance named after
            // the field.
            if (IsAsset(t))
            {
                var asset = (Object)Activator.CreateInstance(t, true);
                asset.name = name;
                return asset;
            }
            if (IsPlainSerializable(t))
            {
                // as Unity, a class without a parameterless constructor is made without running one
                var inst = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                // an array element ("field[i]") keeps its objects under a child of that name, apart from the other elements'
                WireFields(inst, t.Name, name.EndsWith("]") ? Child(owner, name) : owner, arrays);
                return inst;
            }
            return t.IsValueType ? Activator.CreateInstance(t) : null;
        }

        /// <summary>"Type.member": value, for a field or property of the object's component of that type
        /// ("GameObject.member" for the object itself).</summary>
        internal static void SetValue(GameObject g, string key, JsonElement value, Dictionary<string, GameObject> byName)
        {
            int dot = key.IndexOf('.');
            string typeName = key.Substring(0, dot), member = key.Substring(dot + 1);
            object target = typeName == "GameObject" ? (object)g : g.components.FirstOrDefault(c => NameChain(c.GetType()).Contains(typeName));
            if (target == null) throw new ArgumentException(g.name + " has no component " + typeName + " for value " + key);
            Type tt = target.GetType();
            FieldInfo f = null;
            for (var t = tt; t != null && f == null; t = t.BaseType)
                f = t.GetField(member, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null && typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType))
            {
                var ev = (Events.UnityEventBase)(f.GetValue(target) ?? Activator.CreateInstance(f.FieldType));
                foreach (var call in value.ValueKind == JsonValueKind.Array ? value.EnumerateArray().Select(e => e.GetString()) : new[] { value.GetString() })
                    AddCall(ev, call, byName);
                f.SetValue(target, ev);
                return;
            }
            if (f != null) { f.SetValue(target, Convert(value, f.FieldType, byName)); return; }
            var p = tt.GetProperty(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (p == null || !p.CanWrite) throw new ArgumentException(tt.Name + " has no member " + member);
            p.SetValue(target, Convert(value, p.PropertyType, byName));
        }

        /// <summary>A persistent listener "Object/Type.Method": that method of the object's component;
        /// "Object/Type.Method(text)" calls it with that static argument (a string, number or bool parameter).</summary>
        static void AddCall(Events.UnityEventBase ev, string call, Dictionary<string, GameObject> byName)
        {
            string arg = null;
            int open = call.IndexOf('(');
            if (open > 0 && call.EndsWith(")")) { arg = call.Substring(open + 1, call.Length - open - 2); call = call.Substring(0, open); }
            int slash = call.LastIndexOf('/'), dot = call.LastIndexOf('.');
            string objName = call.Substring(0, slash), typeName = call.Substring(slash + 1, dot - slash - 1), method = call.Substring(dot + 1);
            GameObject g;
            if (!byName.TryGetValue(objName, out g)) g = GameObject.Find(objName);
            if (g == null) throw new ArgumentException("No object " + objName + " for the listener " + call);
            var comp = g.components.FirstOrDefault(c => NameChain(c.GetType()).Contains(typeName));
            if (comp == null) throw new ArgumentException(objName + " has no component " + typeName);
            var m = comp.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(x => x.Name == method && x.GetParameters().Length <= 1).OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
            if (m == null) throw new ArgumentException(typeName + " has no method " + method);
            object value = arg == null || m.GetParameters().Length == 0 ? null
                : System.Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture);
            ev.AddPersistent(comp, m, value);
        }

        static IEnumerable<string> NameChain(Type t)
        {
            for (; t != null; t = t.BaseType) yield return t.Name;
        }

        internal static object Convert(JsonElement v, Type t, Dictionary<string, GameObject> byName)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.GetBoolean();
            if (t == typeof(int)) return v.GetInt32();
            if (t == typeof(long)) return v.GetInt64();
            if (t == typeof(float)) return v.GetSingle();
            if (t == typeof(double)) return v.GetDouble();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt32());
            float[] n = v.ValueKind == JsonValueKind.Array && (t.IsValueType) ? v.EnumerateArray().Select(e => e.GetSingle()).ToArray() : null;
            if (t == typeof(Vector2)) return new Vector2(n[0], n[1]);
            if (t == typeof(Vector3)) return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0);
            if (t == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1);
            if (t == typeof(Quaternion)) return Quaternion.Euler(n[0], n[1], n[2]);
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = v.EnumerateArray().Select(e => Convert(e, et, byName)).ToList();
                IList list = t.IsArray ? (IList)Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++) { if (t.IsArray) list[i] = items[i]; else list.Add(items[i]); }
                return list;
            }
            if (t == typeof(GameObject) || t.IsSubclassOf(typeof(Component)))
            {
                string name = v.GetString();
                GameObject g;
                if (byName == null || !byName.TryGetValue(name, out g)) g = GameObject.Find(name);
                if (g == null && SceneFiles.Prefab(name) != null) return Resources.Load(name, t); // a prefab, by its Resources path
                if (g == null) throw new ArgumentException("No object " + name + " for a reference");
                return t == typeof(GameObject) ? (object)g : g.GetComponent(t);
            }
            if (t == typeof(TextAsset)) return Resources.Load<TextAsset>(v.GetString());
            if (IsAsset(t))
            {
                var asset = (Object)Activator.CreateInstance(t, true);
                asset.name = v.GetString();
                return asset;
            }
            throw new ArgumentException("A scene value can't be a " + t.Name);
        }
    }
}
