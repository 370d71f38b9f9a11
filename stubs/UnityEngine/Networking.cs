// Stand-in for Unity's downloads and asset bundles (UnityEngine, UnityEngine.Networking): WWW and
// UnityWebRequest over http://localhost and file:// URLs on a background thread; Caching keeps
// bundles by file name and hash in a folder beside PlayerPrefs, across starts; an asset bundle file
// is a text list of "Type name" lines, whose assets are blank placeholders of that type and name
// (a component type gives an object carrying it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    internal static class Download
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>The bytes of a URL, or an error text.</summary>
        internal static Task<KeyValuePair<byte[], string>> Fetch(string url)
        {
            return Task.Run(async () =>
            {
                try
                {
                    var uri = new Uri(url);
                    if (uri.IsFile) return new KeyValuePair<byte[], string>(File.ReadAllBytes(uri.LocalPath), null);
                    // Any other host fails with this text, where Unity would download from it.
                    if (!uri.IsLoopback && uri.Host != "localhost") return new KeyValuePair<byte[], string>(null, "Cannot resolve destination host");
                    using (var resp = await http.GetAsync(uri))
                    {
                        if (!resp.IsSuccessStatusCode) return new KeyValuePair<byte[], string>(null, "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase);
                        return new KeyValuePair<byte[], string>(await resp.Content.ReadAsByteArrayAsync(), null);
                    }
                }
                catch (Exception e)
                {
                    return new KeyValuePair<byte[], string>(null, e.Message);
                }
            });
        }
    }

    public class WWW : CustomYieldInstruction
    {
        readonly Task<KeyValuePair<byte[], string>> task;

        public WWW(string url)
        {
            this.url = url;
            task = Download.Fetch(url);
        }

        public string url { get; private set; }
        public bool isDone { get { return task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { return isDone ? task.Result.Value : null; } }
        public byte[] bytes { get { return isDone && task.Result.Key != null ? task.Result.Key : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        /// <summary>
        /// This is a blank texture named after the file, and the bytes are not decoded, unlike
        /// Unity.
        /// </summary>
        public Texture2D texture { get { return new Texture2D { name = Path.GetFileNameWithoutExtension(url) }; } }
        public Texture2D textureNonReadable { get { return texture; } }
        public void Dispose() { }
    }

    public static class Caching
    {
        public static bool ready { get { return true; } }

        internal static string Folder { get { return Path.Combine(Application.persistentDataPath, "Cache"); } }

        /// <summary>Bundles are cached by their file name (the URL's last segment) and hash.</summary>
        internal static string PathOf(string url, Hash128 hash)
        {
            string file = url.TrimEnd('/');
            file = file.Substring(file.LastIndexOfAny(new[] { '/', '\\' }) + 1);
            return Path.Combine(Folder, file, hash.ToString());
        }

        public static bool IsVersionCached(string url, Hash128 hash) { return File.Exists(PathOf(url, hash)); }

        public static bool ClearCache()
        {
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
            return true;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object[] assets = new Object[0];
        public Object[] allAssets { get { return assets; } }
        public Object asset { get { return assets.FirstOrDefault(); } }
    }

    public class AssetBundle : Object
    {
        readonly List<Object> assets = new List<Object>();

        /// <summary>"Type name" lines; a component type gives an object carrying it.</summary>
        internal static AssetBundle FromText(string text)
        {
            var bundle = new AssetBundle();
            foreach (var raw in text.Split('\n'))
            {
                var line = raw.Trim();
                int sp = line.IndexOf(' ');
                if (sp <= 0) continue;
                string typeName = line.Substring(0, sp), name = line.Substring(sp + 1).Trim();
                Type t = typeof(Object).Assembly.GetTypes().FirstOrDefault(x => x.Name == typeName && typeof(Object).IsAssignableFrom(x));
                if (t == null) continue;
                if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
                {
                    var g = new GameObject(name, true);
                    if (t != typeof(GameObject))
                    {
                        var c = Engine.AddComponent(g, t, false);
                        var sr = c as SpriteRenderer;
                        if (sr != null) sr.sprite = new Sprite { name = name };
                    }
                    bundle.assets.Add(g);
                }
                else
                {
                    var a = (Object)Activator.CreateInstance(t, true);
                    a.name = name;
                    var m = a as Material;
                    if (m != null) m.shader = Shader.Find("Standard");
                    bundle.assets.Add(a);
                }
            }
            return bundle;
        }

        public Object[] LoadAllAssets() { return assets.ToArray(); }
        public AssetBundleRequest LoadAllAssetsAsync() { return new AssetBundleRequest { assets = assets.ToArray() }; }
        /// <summary>
        /// The name is ignored and every asset of the bundle is returned, unlike Unity.
        /// </summary>
        public AssetBundleRequest LoadAssetWithSubAssetsAsync(string name) { return LoadAllAssetsAsync(); }
        /// <summary>
        /// This does nothing, where Unity unloads the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] data;
        public byte[] bytes { get { return data; } }
        public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }
    }

    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        AssetBundle bundle;
        public AssetBundle assetBundle { get { return bundle ?? (data == null ? null : (bundle = AssetBundle.FromText(Encoding.UTF8.GetString(data)))); } }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        readonly Hash128? hash;
        Task<KeyValuePair<byte[], string>> task;

        UnityWebRequest(string url, DownloadHandler handler, Hash128? hash)
        {
            this.url = url;
            downloadHandler = handler;
            this.hash = hash;
        }

        public string url { get; private set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get { return task != null && task.IsCompleted; } }
        public string error { get { return isDone ? task.Result.Value : null; } }
        /// <summary>
        /// This is true for any error, HTTP status errors included, which Unity reports through
        /// isHttpError instead.
        /// </summary>
        public bool isNetworkError { get { return error != null; } }

        public static UnityWebRequest Get(string url) { return new UnityWebRequest(url, new DownloadHandler(), null); }

        /// <summary>A bundle already cached under this file name and hash is read from the cache; else it is downloaded and cached.</summary>
        public static UnityWebRequest GetAssetBundle(string url, Hash128 hash, uint crc)
        {
            // The crc is ignored, whereas Unity checks it when it is not zero.
            return new UnityWebRequest(url, new DownloadHandlerAssetBundle(), hash);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (task == null)
            {
                string cached = hash.HasValue ? Caching.PathOf(url, hash.Value) : null;
                if (cached != null && File.Exists(cached))
                    task = Task.FromResult(new KeyValuePair<byte[], string>(File.ReadAllBytes(cached), null));
                else
                    task = Download.Fetch(url).ContinueWith(t =>
                    {
                        if (cached != null && t.Result.Key != null)
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(cached));
                            File.WriteAllBytes(cached, t.Result.Key);
                        }
                        return t.Result;
                    });
            }
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            op.doneCheck = () =>
            {
                if (!task.IsCompleted) return false;
                if (downloadHandler != null && downloadHandler.data == null) downloadHandler.data = task.Result.Key;
                return true;
            };
            return op;
        }

        [Obsolete("Use SendWebRequest.")]
        public AsyncOperation Send() { return SendWebRequest(); }

        public void Dispose() { }
    }
}
