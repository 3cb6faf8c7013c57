// Stand-in for the game engine's Resources and TextAsset (not the engine): assets come from a folder that ships with the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes ?? new byte[0]; }
        public string text => Encoding.UTF8.GetString(data);
        public byte[] bytes => data;
        public long dataSize => data.Length;
        public override string ToString() => text;
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;
        public Object asset => loaded;
    }

    public static class Resources
    {
        static readonly string[] textExt = { ".txt", ".json", ".xml", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt", ".md" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> added = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static string root;

        // The folder that holds the resources: <Application.dataPath>/Resources unless set.
        public static string RootPath { get => root ?? Path.Combine(Application.dataPath, "Resources"); set { root = value; cache.Clear(); } }
        // Other parts of the stand-in may turn a file into an asset of a type (e.g. an image into a texture): (file, wanted type) -> asset or null.
        public static readonly List<Func<string, Type, Object>> FileLoaders = new List<Func<string, Type, Object>>();

        // Lets the program's start or a test place an asset (e.g. a prefab built in code) at a resource path.
        public static void Add(string path, Object asset) => added[Norm(path)] = asset;
        static string Norm(string p) => (p ?? "").Replace('\\', '/').Trim('/');

        static IEnumerable<string> Files(string path)
        {
            var full = Path.Combine(RootPath, Norm(path));
            var dir = Path.GetDirectoryName(full);
            if (dir == null || !Directory.Exists(dir)) return Enumerable.Empty<string>();
            var stem = Path.GetFileName(full);
            return Directory.EnumerateFiles(dir).Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.OrdinalIgnoreCase)).OrderBy(f => f, StringComparer.Ordinal);
        }
        static Object FromFile(string file, Type type)
        {
            foreach (var l in FileLoaders) { var o = l(file, type); if (o != null) return o; }
            // A data asset (ScriptableObject) ships as the JSON of its serialized fields.
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && (file.EndsWith(".json") || file.EndsWith(".asset")))
            {
                var so = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                so.name = Path.GetFileNameWithoutExtension(file);
                return so;
            }
            if ((type.IsAssignableFrom(typeof(TextAsset))) && (textExt.Contains(Path.GetExtension(file).ToLowerInvariant()) || type == typeof(TextAsset)))
                return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            return null;
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            var key = Norm(path);
            if (added.TryGetValue(key, out var a) && a != null && systemTypeInstance.IsInstanceOfType(a)) return a;
            var ck = key + "|" + systemTypeInstance.FullName;
            if (cache.TryGetValue(ck, out var c) && c != null) return c;
            foreach (var f in Files(key))
            {
                var o = FromFile(f, systemTypeInstance);
                if (o != null && systemTypeInstance.IsInstanceOfType(o)) return cache[ck] = o;
            }
            return null;
        }
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var key = Norm(path);
            var res = added.Where(kv => (key.Length == 0 || kv.Key.StartsWith(key + "/", StringComparison.OrdinalIgnoreCase) || string.Equals(kv.Key, key, StringComparison.OrdinalIgnoreCase))
                && kv.Value != null && systemTypeInstance.IsInstanceOfType(kv.Value)).Select(kv => kv.Value).ToList();
            var dir = Path.Combine(RootPath, key);
            if (Directory.Exists(dir))
                foreach (var f in Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    if (f.EndsWith(".meta")) continue;
                    var rel = Path.GetRelativePath(RootPath, f).Replace('\\', '/');
                    var o = Load(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length), systemTypeInstance);
                    if (o != null && !res.Contains(o)) res.Add(o);
                }
            return res.ToArray();
        }
        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        /// <summary>
        /// The asset is loaded at once and the request is already complete when it is returned. In
        /// Unity the load runs in the background and the request finishes on a later frame.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest { loaded = Load(path, type) };
            r.Complete();
            return r;
        }
        /// <summary>
        /// This unloads nothing and completes at once. Unity frees assets that are no longer
        /// referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var k in cache.Where(kv => kv.Value == (object)assetToUnload).Select(kv => kv.Key).ToList()) cache.Remove(k);
        }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var res = Object.Find(type, true).ToList();
            foreach (var o in added.Values.Concat(cache.Values)) if (o != null && type.IsInstanceOfType(o) && !res.Contains(o)) res.Add(o);
            return res.ToArray();
        }
        internal static void Clear() { cache.Clear(); added.Clear(); }
        /// <summary>
        /// This searches the resources folder exactly as Load does. Unity returns assets built into
        /// the engine here.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object => Load<T>(path);
    }
}
