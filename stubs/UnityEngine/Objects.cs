// Stand-in for Unity's object model (UnityEngine): Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform and RectTransform. The life cycle they trigger runs in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int instanceId = ++nextId;
        string objectName = "";
        internal bool destroyed;

        public string name
        {
            get { return GameObjectOf(this) != null ? GameObjectOf(this).objectName : objectName; }
            set { if (GameObjectOf(this) != null) GameObjectOf(this).objectName = value; else objectName = value; }
        }

        static GameObject GameObjectOf(Object o)
        {
            var c = o as Component;
            return c != null && !ReferenceEquals(c.go, null) ? c.go : null;
        }

        public int GetInstanceID() { return instanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        /// <summary>As in Unity, a destroyed object compares equal to null.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
        public override int GetHashCode() { return instanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Engine.Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target) { Engine.DontDestroyOnLoad(target); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Engine.Instantiate(original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var o = (T)Engine.Instantiate(original, null, false, delegate(GameObject g) { g.transform.position = position; g.transform.rotation = rotation; });
            return o;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return Engine.LiveComponents(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return Engine.LiveComponents(typeof(T)).Cast<T>().ToArray(); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        /// <summary>A prefab template: not in any scene, never updated.</summary>
        internal bool isAsset;
        internal Scene sceneField;
        Transform trans;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool asAsset)
        {
            this.name = name;
            isAsset = asAsset;
            trans = new RectTransform();
            trans.go = this;
            components.Add(trans);
            if (!asAsset) Engine.Register(this);
        }

        public Transform transform { get { return trans; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any number is stored here, unlike Unity, which rejects layers outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any tag string is accepted here and compared as it is, unlike Unity, which throws when a
        /// tag not defined in its tag list is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return activeSelfField; } }
        public Scene scene { get { var r = trans.root.gameObject; return r.sceneField; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isAsset || !activeSelfField) return false;
                var p = trans.parent;
                return p == null ? true : p.gameObject.activeInHierarchy;
            }
        }

        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value) { Engine.SetActive(this, value); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) { return Engine.AddComponent(this, type, true); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public Component GetComponentInChildren(Type type) { return (Component)Engine.InChildren(this, type, false).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Engine.InChildren(this, typeof(T), includeInactive).Cast<T>().ToArray(); }

        /// <summary>
        /// Every object up the chain is searched, active or not, unlike Unity, which skips inactive
        /// objects by default.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = trans; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null && !c.Equals(null)) return c;
            }
            return default(T);
        }

        /// <summary>
        /// Inactive parents are included here, unlike Unity's default, which leaves them out.
        /// </summary>
        public T[] GetComponentsInParent<T>()
        {
            var list = new List<T>();
            for (var t = trans; t != null; t = t.parent) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        /// <summary>Finds an active object by name, or by a path of names separated by '/'.</summary>
        public static GameObject Find(string name) { return Engine.Find(name); }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go == null ? null : go.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string t) { return go.CompareTag(t); }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { go.GetComponents(results); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>() { return go.GetComponentsInParent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        internal bool awoken, started, running;

        public bool enabled
        {
            get { return enabledField; }
            set { Engine.SetEnabled(this, value); }
        }

        public bool isActiveAndEnabled { get { return enabledField && go != null && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        public void StopCoroutine(Coroutine routine) { Engine.StopCoroutine(routine); }

        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutine(this, routine); }

        public void StopAllCoroutines() { Engine.StopAllCoroutines(this); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        internal Transform() { }

        public Transform parent
        {
            get { return parentField; }
            set { SetParent(value, true); }
        }

        public Transform root { get { var t = this; while (t.parentField != null) t = t.parentField; return t; } }

        public void SetParent(Transform p) { SetParent(p, true); }

        /// <summary>
        /// Nothing stops a transform from being parented under itself or its own child, unlike
        /// Unity, which refuses such a parent.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentField)) return;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scl = lossyScale;
            bool wasActive = go.activeInHierarchy;
            Scene scene = go.scene;
            if (parentField != null) parentField.children.Remove(this);
            else Engine.RemoveRoot(go);
            parentField = p;
            if (p != null) p.children.Add(this);
            else { Engine.AddRoot(go); go.sceneField = scene; }
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scl.x, ps.x), Div(scl.y, ps.y), Div(scl.z, ps.z));
            }
            Engine.ActivityChanged(go, wasActive);
        }

        static float Div(float a, float b) { return Math.Abs(b) < 1e-8f ? a : a / b; }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        /// <summary>A child by name, or a path of names separated by '/'; inactive ones too.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => !c.destroyed && c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public int GetSiblingIndex() { return parentField == null ? Engine.RootIndex(go) : parentField.children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            // For a root object this does nothing here, unlike Unity, which reorders the scene's
            // root objects.
            if (parentField == null) return;
            var list = parentField.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t.parentField) if (ReferenceEquals(t, p)) return true;
            return false;
        }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }
        public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentField == null ? localPos : parentField.TransformPoint(localPos); }
            set { localPos = parentField == null ? value : parentField.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentField == null ? localRot : parentField.rotation * localRot; }
            set { localRot = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale
        {
            get { return parentField == null ? localScl : Vector3.Scale(parentField.lossyScale, localScl); }
        }

        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value, Vector3.up); } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }

        public void Rotate(Vector3 eulers) { localRot = localRot * Quaternion.Euler(eulers); }
        /// <summary>
        /// The offset is added along world axes here, unlike Unity, whose Translate(Vector3) moves
        /// along the object's own axes by default.
        /// </summary>
        public void Translate(Vector3 v) { position = position + v; }
        public void LookAt(Vector3 target) { forward = target - position; }
    }

    /// <summary>Every object of the stand-in carries a RectTransform, so UI lookups always succeed.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            // anchoredPosition here is simply localPosition's x and y, whatever the anchors and
            // the parent's rect are, while Unity measures it from the anchor reference point.
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>
        /// rect is always built from sizeDelta and pivot here; Unity also takes the anchors and the
        /// parent's size into account, so the two agree only when both anchors meet at one point.
        /// </summary>
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            // sizeDelta is set straight to the size here, ignoring the stretched anchors and the
            // parent's size that Unity takes into account.
            if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size;
        }

        public enum Axis { Horizontal, Vertical }
    }
}
