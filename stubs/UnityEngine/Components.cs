// Stand-in for Unity's assets and built-in components (UnityEngine): blank art assets, renderers,
// audio, Animator, ParticleSystem, Camera, Canvas, colliders and Physics with the plainest geometry,
// and JsonUtility. Nothing is drawn or heard; each holds the state the scripts set and read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; } = 256;
        public virtual int height { get; set; } = 256;
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { this.format = format; }
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void SetPixel(int x, int y, Color color) { }
        public Color GetPixelBilinear(float u, float v) { return Color.white; }
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        Texture2D tex;
        public Texture2D texture { get { return tex ?? (tex = new Texture2D { name = name }); } }
        public Rect rect { get { return new Rect(0, 0, texture.width, texture.height); } }
        /// <summary>The sprite's box in world units, at 100 pixels a unit around its centre.</summary>
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0)); } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { tex = texture, name = texture == null ? "" : texture.name };
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;

        public Material() { }
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; name = source.name; foreach (var p in source.props) props[p.Key] = p.Value; }
        public Material(Shader shader) { this.shader = shader; }

        public void SetTexture(string prop, Texture t) { props[prop] = t; if (prop == "_MainTex") mainTexture = t; }
        public Texture GetTexture(string prop) { object o; return props.TryGetValue(prop, out o) ? o as Texture : null; }
        public void SetColor(string prop, Color c) { props[prop] = c; if (prop == "_Color") color = c; }
        public Color GetColor(string prop) { object o; return props.TryGetValue(prop, out o) && o is Color ? (Color)o : color; }
        public void SetFloat(string prop, float f) { props[prop] = f; }
        public float GetFloat(string prop) { object o; return props.TryGetValue(prop, out o) && o is float ? (float)o : 0f; }
    }

    public class Mesh : Object
    {
        public Vector2[] uv = new Vector2[0];
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this(new byte[0]) { }
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
        internal TextAsset(byte[] data) { this.data = data; }
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    public class AudioClip : Object
    {
        public float length { get { return 1f; } }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
    }

    public class Renderer : Component
    {
        Material mat;
        public bool enabled = true;
        public int sortingOrder;
        public Material material { get { return mat ?? (mat = new Material { name = name }); } set { mat = value; } }
        public Material sharedMaterial { get { return material; } set { mat = value; } }
        public Material[] materials { get { return new[] { material }; } set { mat = value.FirstOrDefault(); } }
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        Mesh m;
        /// <summary>As in Unity, the filter's own mesh (made on first use).</summary>
        public Mesh mesh { get { return m ?? (m = new Mesh { name = name }); } set { m = value; } }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
        public void PlayOneShot(AudioClip c, float volumeScale) { lastOneShot = c; }
        /// <summary>The last clip played once, for a listener to check.</summary>
        public AudioClip lastOneShot { get; private set; }
    }

    /// <summary>SetTrigger records the trigger and calls the animation events that the scene file lists
    /// for it ("triggers") on the object's scripts, one frame apart.</summary>
    public class Animator : Behaviour
    {
        internal readonly Dictionary<string, List<string>> events = new Dictionary<string, List<string>>();
        public readonly List<string> triggers = new List<string>();
        Runner runner;

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            List<string> methods;
            if (!events.TryGetValue(name, out methods) || methods.Count == 0) return;
            if (runner == null) runner = (Runner)Engine.AddComponent(gameObject, typeof(Runner), true);
            if (runner.isActiveAndEnabled) runner.StartCoroutine(Fire(methods));
        }

        public void ResetTrigger(string name) { triggers.Remove(name); }

        IEnumerator Fire(List<string> methods)
        {
            foreach (var m in methods)
            {
                yield return null;
                foreach (var c in gameObject.components.ToList())
                    if (!(c is Runner) && Engine.HasMessage(c, m)) Engine.Send(c, m);
            }
        }

        internal class Runner : MonoBehaviour { }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { }
        MainModule module = new MainModule();
        public MainModule main { get { return module; } }

        public class MainModule
        {
            public MinMaxGradient startColor;
        }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color c) { return new MinMaxGradient(c); }
        }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    /// <summary>Maps world x/y to the 1280x720 screen linearly around its position: orthographicSize
    /// world units from the centre to the top edge.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public float fieldOfView = 60f;
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public RenderTexture targetTexture;
        public int cullingMask = -1;
        public float depth;

        public static Camera main
        {
            get
            {
                var all = Engine.LiveComponents(typeof(Camera)).Cast<Camera>().ToList();
                return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
            }
        }

        float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 s = WorldToScreenPoint(p);
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Vector3 c = transform.position;
            return new Vector3((s.x - Screen.width / 2f) * UnitsPerPixel + c.x, (s.y - Screen.height / 2f) * UnitsPerPixel + c.y, c.z + s.z);
        }

        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 w = ScreenToWorldPoint(new Vector3(s.x, s.y, 0));
            return new Ray(w, Vector3.forward);
        }

        public void Render() { }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;
        public int sortingOrder;
        public float planeDistance = 100f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        internal virtual bool Contains(float x, float y, out float z) { z = 0; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>Whether the box, placed in the world, covers the point x/y (ignoring rotation).</summary>
        internal override bool Contains(float x, float y, out float z)
        {
            Vector3 c = transform.TransformPoint(center);
            Vector3 s = Vector3.Scale(size, transform.lossyScale);
            z = c.z;
            return Math.Abs(x - c.x) <= Math.Abs(s.x) / 2f && Math.Abs(y - c.y) <= Math.Abs(s.y) / 2f;
        }
    }

    public static class Physics
    {
        /// <summary>The enabled box colliders of active objects whose world box contains the ray's x/y, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Engine.LiveComponents(typeof(Collider)).Cast<Collider>())
            {
                float z;
                if (c.enabled && c.Contains(ray.origin.x, ray.origin.y, out z))
                    hits.Add(new RaycastHit { collider = c, point = new Vector3(ray.origin.x, ray.origin.y, z), distance = Math.Abs(z - ray.origin.z) });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }

    /// <summary>JSON of an object's serialized fields (public or [SerializeField]), as Unity's JsonUtility.</summary>
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            using (var doc = JsonDocument.Parse(json))
                return Read(doc.RootElement, type);
        }

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            var sb = new StringBuilder();
            Write(sb, obj);
            return sb.ToString();
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && !Engine.IsStandIn(t); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (Wiring.IsSerialized(f) && !typeof(Object).IsAssignableFrom(f.FieldType)) yield return f;
        }

        static object Read(JsonElement e, Type t)
        {
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : "";
            if (t == typeof(int)) return e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : 0;
            if (t == typeof(long)) return e.ValueKind == JsonValueKind.Number ? (long)e.GetDouble() : 0L;
            if (t == typeof(float)) return e.ValueKind == JsonValueKind.Number ? e.GetSingle() : 0f;
            if (t == typeof(double)) return e.ValueKind == JsonValueKind.Number ? e.GetDouble() : 0.0;
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (t.IsEnum) return Enum.ToObject(t, e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : 0);
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = e.ValueKind == JsonValueKind.Array ? e.EnumerateArray().Select(x => Read(x, et)).ToList() : new List<object>();
                IList list = t.IsArray ? (IList)Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++) { if (t.IsArray) list[i] = items[i]; else list.Add(items[i]); }
                return list;
            }
            var obj = Activator.CreateInstance(t, true);
            if (e.ValueKind != JsonValueKind.Object) return obj;
            foreach (var f in Fields(t))
            {
                JsonElement v;
                if (e.TryGetProperty(f.Name, out v)) f.SetValue(obj, Read(v, f.FieldType));
            }
            return obj;
        }

        static void Write(StringBuilder sb, object v)
        {
            if (v == null) { sb.Append("{}"); return; }
            if (v is string) { sb.Append(JsonSerializer.Serialize((string)v)); return; }
            if (v is bool) { sb.Append((bool)v ? "true" : "false"); return; }
            if (v is Enum) { sb.Append(Convert.ToInt64(v)); return; }
            if (v is float) { sb.Append(((float)v).ToString("R", System.Globalization.CultureInfo.InvariantCulture)); return; }
            if (v is double) { sb.Append(((double)v).ToString("R", System.Globalization.CultureInfo.InvariantCulture)); return; }
            if (v.GetType().IsPrimitive) { sb.Append(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)); return; }
            if (v is IList)
            {
                sb.Append('[');
                bool first = true;
                foreach (var x in (IList)v) { if (!first) sb.Append(','); first = false; Write(sb, x); }
                sb.Append(']');
                return;
            }
            sb.Append('{');
            bool firstField = true;
            foreach (var f in Fields(v.GetType()))
            {
                object fv = f.GetValue(v);
                if (fv == null && f.FieldType != typeof(string)) continue;
                if (!firstField) sb.Append(',');
                firstField = false;
                sb.Append('"').Append(f.Name).Append("\":");
                if (fv == null) sb.Append("\"\""); else Write(sb, fv);
            }
            sb.Append('}');
        }
    }
}
