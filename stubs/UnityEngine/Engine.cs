// Stand-in for Unity's player loop (UnityEngine): the live objects, their life cycle (Awake,
// OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit, found by name on
// the most derived class), coroutines, destruction and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<float, Object>> timedDestroys = new List<KeyValuePair<float, Object>>();
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        /// <summary>While above zero, objects are being built and no life cycle runs.</summary>
        internal static int building;
        internal static Scene dontDestroyScene;

        // ---- registry ----

        internal static void Register(GameObject g)
        {
            g.sceneField = SceneManager.GetActiveScene();
            roots.Add(g);
        }

        internal static void AddRoot(GameObject g) { if (!g.isAsset && !roots.Contains(g)) roots.Add(g); }
        internal static void RemoveRoot(GameObject g) { roots.Remove(g); }
        internal static int RootIndex(GameObject g) { return roots.Where(r => r.sceneField.Equals(g.sceneField)).ToList().IndexOf(g); }

        internal static IEnumerable<GameObject> Subtree(GameObject g)
        {
            yield return g;
            foreach (var c in g.transform.children.ToList())
                foreach (var d in Subtree(c.gameObject)) yield return d;
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            foreach (var r in roots.ToList())
                foreach (var g in Subtree(r)) yield return g;
        }

        internal static IEnumerable<Component> LiveComponents(Type type)
        {
            return AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components)
                .Where(c => type.IsInstanceOfType(c) && !c.destroyed && (!(c is Behaviour) || ((Behaviour)c).enabledField));
        }

        internal static IEnumerable<object> InChildren(GameObject g, Type type, bool includeInactive)
        {
            return Subtree(g).Where(o => includeInactive || o.activeInHierarchy)
                .SelectMany(o => o.components).Where(c => type.IsInstanceOfType(c) && !c.destroyed).Cast<object>();
        }

        internal static GameObject Find(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var parts = path.Trim('/').Split('/');
            foreach (var g in AllObjects())
            {
                if (!g.activeInHierarchy || g.name != parts[parts.Length - 1]) continue;
                var t = g.transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.parent;
                    ok = t != null && t.name == parts[i];
                }
                if (ok && (!path.StartsWith("/") || t.parent == null)) return g;
            }
            return null;
        }

        // ---- life cycle ----

        static MethodInfo Message(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo m;
            if (methodCache.TryGetValue(key, out m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (m != null) break;
            }
            methodCache[key] = m;
            return m;
        }

        internal static bool HasMessage(Component c, string name) { return Message(c.GetType(), name) != null; }

        /// <summary>Calls a message method if the component has one; an exception is logged, as Unity does.</summary>
        internal static object Send(Component c, string name)
        {
            var m = Message(c.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return null;
        }

        static void Awaken(Behaviour b)
        {
            if (b.awoken || b.destroyed) return;
            b.awoken = true;
            Send(b, "Awake");
        }

        static void Enable(Behaviour b)
        {
            if (b.running || !b.enabledField || b.destroyed || !b.go.activeInHierarchy) return;
            b.running = true;
            Send(b, "OnEnable");
        }

        static void Disable(Behaviour b)
        {
            if (!b.running) return;
            b.running = false;
            StopAllCoroutines(b as MonoBehaviour);
            Send(b, "OnDisable");
        }

        internal static Component AddComponent(GameObject g, Type type, bool lifeCycle)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return g.transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = g;
            g.components.Add(c);
            var b = c as Behaviour;
            if (b != null)
            {
                behaviours.Add(b);
                if (lifeCycle && building == 0 && g.activeInHierarchy)
                {
                    Awaken(b);
                    Enable(b);
                }
            }
            return c;
        }

        internal static void SetActive(GameObject g, bool value)
        {
            if (g.activeSelfField == value) return;
            bool was = g.activeInHierarchy;
            g.activeSelfField = value;
            ActivityChanged(g, was);
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.enabledField == value) return;
            b.enabledField = value;
            if (building > 0 || b.go == null || !b.go.activeInHierarchy) return;
            if (value) { Awaken(b); Enable(b); }
            else Disable(b);
        }

        internal static void ActivityChanged(GameObject g, bool wasActive)
        {
            if (building > 0 || g.destroyed) return;
            bool now = g.activeInHierarchy;
            if (now && !wasActive) Activate(g);
            else if (!now && wasActive)
            {
                foreach (var o in Subtree(g))
                    foreach (var b in o.components.OfType<Behaviour>().ToList()) Disable(b);
            }
        }

        /// <summary>Awake and OnEnable for every component of the subtree that is now active.</summary>
        internal static void Activate(GameObject g)
        {
            foreach (var o in Subtree(g))
            {
                foreach (var b in o.components.OfType<Behaviour>().ToList())
                {
                    if (!o.activeInHierarchy) break;
                    Awaken(b);
                    Enable(b);
                }
            }
        }

        // ---- destruction ----

        internal static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (t > 0) timedDestroys.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
            else if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            var g = obj as GameObject;
            var c = obj as Component;
            if (c is Transform) g = c.go;
            if (g != null)
            {
                var all = Subtree(g).ToList();
                foreach (var o in all)
                    foreach (var b in o.components.OfType<Behaviour>().ToList()) Disable(b);
                foreach (var o in all)
                    foreach (var b in o.components.OfType<Behaviour>().ToList())
                        if (b.awoken) Send(b, "OnDestroy");
                if (g.transform.parentField != null) g.transform.parentField.children.Remove(g.transform);
                else roots.Remove(g);
                foreach (var o in all)
                {
                    foreach (var comp in o.components)
                    {
                        comp.destroyed = true;
                        behaviours.Remove(comp as Behaviour);
                    }
                    o.destroyed = true;
                }
            }
            else if (c != null)
            {
                var b = c as Behaviour;
                if (b != null)
                {
                    Disable(b);
                    if (b.awoken) Send(b, "OnDestroy");
                    behaviours.Remove(b);
                }
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.go;
            if (g == null) return;
            // The stub moves the whole root of a child object into the kept scene, whereas Unity
            // accepts only root objects (or their components) and logs a warning for a child
            // without keeping it.
            g = g.transform.root.gameObject;
            g.sceneField = dontDestroyScene;
        }

        // ---- instantiate ----

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Action<GameObject> place = null)
        {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.go;
            if (srcGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                // A non-GameObject original is copied field by field, shallowly, and without the
                // serialization filter that CopyFields applies, whereas Unity clones only the
                // serialized data of such an object.
                foreach (var f in AllFields(original.GetType(), typeof(Object))) f.SetValue(copy, f.GetValue(original));
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            building++;
            GameObject root;
            try
            {
                root = CloneTree(srcGo, map);
                root.name = srcGo.name + "(Clone)";
                foreach (var pair in map.ToList())
                {
                    var src = pair.Key as Component;
                    if (src != null) CopyFields(src, (Component)pair.Value, map);
                }
                if (parent != null) root.transform.SetParent(parent, worldPositionStays);
                if (place != null) place(root);
            }
            finally { building--; }
            root.activeSelfField = false;
            SetActive(root, srcGo.activeSelfField);
            return original is GameObject ? (Object)root : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name);
            g.activeSelfField = src.activeSelfField;
            g.layer = src.layer;
            g.tag = src.tag;
            map[src] = g;
            foreach (var c in src.components)
                map[c] = c is Transform ? g.transform : AddComponent(g, c.GetType(), false);
            var b = src.components.OfType<Behaviour>();
            foreach (var sc in b) ((Behaviour)map[sc]).enabledField = sc.enabledField;
            foreach (var child in src.transform.children)
            {
                var cg = CloneTree(child.gameObject, map);
                cg.transform.SetParent(g.transform, false);
            }
            return g;
        }

        static readonly Type[] bookkeeping = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(GameObject) };

        static IEnumerable<FieldInfo> AllFields(Type type, Type stop)
        {
            for (var t = type; t != null && t != stop && !bookkeeping.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    yield return f;
        }

        internal static bool IsStandIn(Type t) { return t.Assembly == typeof(Object).Assembly; }

        /// <summary>Unity copies what it serializes: the project's public and [SerializeField]
        /// fields, and the engine components' own state.</summary>
        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            foreach (var f in AllFields(src.GetType(), null))
            {
                if (f.IsInitOnly || f.IsNotSerialized) continue;
                if (f.DeclaringType == typeof(Transform) && f.FieldType != typeof(Vector3) && f.FieldType != typeof(Quaternion)) continue;
                if (!IsStandIn(f.DeclaringType) && !Wiring.IsSerialized(f)) continue;
                f.SetValue(dst, MapValue(f.GetValue(src), map));
            }
        }

        static object MapValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            object mapped;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            var arr = v as Array;
            if (arr != null)
            {
                var copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(MapValue(arr.GetValue(i), map), i);
                return copy;
            }
            var type = v.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)v) list.Add(MapValue(e, map));
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate))
            {
                var copy = Activator.CreateInstance(type, true);
                foreach (var f in AllFields(type, null))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (IsStandIn(type) || Wiring.IsSerialized(f)))
                        f.SetValue(copy, MapValue(f.GetValue(v), map));
                return copy;
            }
            return v;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co) { if (co != null) co.done = true; }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in coroutines) if (co.owner == owner && co.root == routine) co.done = true;
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            if (owner == null) return;
            foreach (var co in coroutines) if (ReferenceEquals(co.owner, owner)) co.done = true;
        }

        static void Step(Coroutine co)
        {
            co.wait = Coroutine.Wait.None;
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is WaitForSeconds)
                {
                    co.wait = Coroutine.Wait.Seconds;
                    co.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
                    return;
                }
                if (y is WaitForEndOfFrame) { co.wait = Coroutine.Wait.EndOfFrame; return; }
                if (y is Coroutine)
                {
                    if (((Coroutine)y).done) continue;
                    co.wait = Coroutine.Wait.Routine;
                    co.waitingFor = y;
                    return;
                }
                if (y is AsyncOperation)
                {
                    co.wait = Coroutine.Wait.Operation;
                    co.waitingFor = y;
                    co.readyFrame = Time.frameCount + 1;
                    return;
                }
                if (y is IEnumerator)
                {
                    co.stack.Push((IEnumerator)y);
                    continue;
                }
                co.wait = Coroutine.Wait.Frame;
                co.readyFrame = Time.frameCount + 1;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.wait)
            {
                case Coroutine.Wait.Frame: return Time.frameCount >= co.readyFrame;
                case Coroutine.Wait.Seconds: return Time.time >= co.resumeAt;
                case Coroutine.Wait.Routine: return ((Coroutine)co.waitingFor).done;
                case Coroutine.Wait.Operation: return Time.frameCount >= co.readyFrame && ((AsyncOperation)co.waitingFor).isDone;
                default: return false;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                if (endOfFrame ? co.wait == Coroutine.Wait.EndOfFrame : Ready(co)) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- the frame ----

        internal static void Frame()
        {
            Time.BeginFrame();
            SceneManager.ProcessPending();
            Input.BeginFrame();
            EventSystems.EventSystem.DispatchPointer();
            foreach (var b in behaviours.ToList())
            {
                if (b.started || !b.awoken || !b.isActiveAndEnabled || b.destroyed) continue;
                b.started = true;
                var r = Send(b, "Start") as IEnumerator;
                if (r != null && b.isActiveAndEnabled) StartCoroutine((MonoBehaviour)b, r);
            }
            foreach (var b in behaviours.ToList())
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Send(b, "Update");
            RunCoroutines(false);
            foreach (var b in behaviours.ToList())
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Send(b, "LateUpdate");
            RunCoroutines(true);
            foreach (var t in timedDestroys.Where(p => p.Key <= Time.time).ToList())
            {
                timedDestroys.Remove(t);
                Destroy(t.Value, 0);
            }
            while (destroyQueue.Count > 0)
            {
                var o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            Input.EndFrame();
        }

        internal static void Quit()
        {
            foreach (var b in behaviours.ToList()) if (!b.destroyed) Send(b, "OnApplicationQuit");
        }

        /// <summary>Destroys every object, as a new start of the player.</summary>
        internal static void Reset()
        {
            foreach (var r in roots.ToList()) DestroyNow(r);
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            timedDestroys.Clear();
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, Frame, Seconds, EndOfFrame, Routine, Operation }
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal Wait wait;
        internal float resumeAt;
        internal int readyFrame;
        internal object waitingFor;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> doneCheck = () => true;
        public bool isDone { get { return doneCheck(); } }
        /// <summary>
        /// Progress is only ever 0 or 1 here, whereas Unity reports intermediate values while an
        /// operation runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        /// <summary>
        /// The stub stores this value but never reads it, whereas in Unity setting it to false
        /// holds a scene load at 0.9 progress with isDone false until it is set back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
    }
}
