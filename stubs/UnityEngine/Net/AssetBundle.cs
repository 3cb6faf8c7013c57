// Stand-in for the game engine's AssetBundle, its requests and Caching (not the engine).
// A bundle is a folder on disk named like the bundle under AssetBundle.root; its files are its assets. An asset the
// folder does not hold comes back as a blank placeholder of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static string _root;
        /// <summary>Where bundle folders live; default: streaming assets path + "/bundles".</summary>
        public static string root
        {
            get { return _root ?? Path.Combine(Application.streamingAssetsPath, "bundles"); }
            set { _root = value; }
        }
        /// <summary>Optional hook for the start or a test: supplies an asset (for instance a built prefab) before the folder is looked at.</summary>
        public static Func<AssetBundle, string, Type, Object> assetResolver;

        static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        readonly string _folder;
        readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        AssetBundle(string bundleName, string folder) { name = bundleName; _folder = folder; }

        // ---- loading bundles ----
        /// <summary>A folder path is the bundle; a file path names the bundle folder under root (an empty bundle if there is none); a missing path gives null.</summary>
        public static AssetBundle LoadFromFile(string path) { return LoadFromFile(path, 0, 0); }
        public static AssetBundle LoadFromFile(string path, uint crc) { return LoadFromFile(path, crc, 0); }
        /// <summary>
        /// The crc and offset arguments are ignored here, and a folder stands in for the archive.
        /// Unity checks a non-zero CRC and fails on a mismatch, and it starts reading the file at
        /// the offset.
        /// </summary>
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (Directory.Exists(path)) return Open(Path.GetFileName(path.TrimEnd('/', '\\')), path);
            string bundleName = Path.GetFileName(path);
            string folder = Path.Combine(root, bundleName);
            if (File.Exists(path) || Directory.Exists(folder)) return Open(bundleName, Directory.Exists(folder) ? folder : null);
            Debug.LogError("Unable to open archive file: " + path);
            return null;
        }
        /// <summary>
        /// The bundle is opened synchronously inside this call, whereas Unity loads it in the
        /// background.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest(LoadFromFile(path)); }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc) { return new AssetBundleCreateRequest(LoadFromFile(path, crc)); }
        /// <summary>Bytes carry no bundle name here: the bundle is empty and every asset is a placeholder.</summary>
        public static AssetBundle LoadFromMemory(byte[] binary) { return LoadFromMemory(binary, 0); }
        /// <summary>
        /// The bytes are never read, so any non-null array yields an empty bundle. Unity parses the
        /// data and gives null for bytes that are not a bundle.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary, uint crc) { return binary == null ? null : Open("memory-" + Guid.NewGuid().ToString("N"), null); }
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return new AssetBundleCreateRequest(LoadFromMemory(binary)); }
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary, uint crc) { return new AssetBundleCreateRequest(LoadFromMemory(binary, crc)); }
        // A downloaded bundle: the folder under root named like it, else an empty bundle of that name.
        internal static AssetBundle LoadNamed(string bundleName)
        {
            string folder = Path.Combine(root, bundleName ?? "");
            return Open(bundleName, Directory.Exists(folder) ? folder : null);
        }

        static AssetBundle Open(string bundleName, string folder)
        {
            loaded.RemoveAll(b => b == null);
            if (loaded.Any(b => string.Equals(b.name, bundleName, StringComparison.OrdinalIgnoreCase)))
            {
                Debug.LogError("The AssetBundle '" + bundleName + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var ab = new AssetBundle(bundleName, folder);
            loaded.Add(ab);
            return ab;
        }

        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() { loaded.RemoveAll(b => b == null); return loaded.ToArray(); }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (var o in _cache.Values) if (o != null && !(o is GameObject) && !(o is Component)) DestroyImmediate(o);
            _cache.Clear();
            loaded.Remove(this);
            DestroyImmediate(this);
        }

        // ---- assets ----
        IEnumerable<string> Files()
        {
            if (_folder == null || !Directory.Exists(_folder)) return new string[0];
            return Directory.GetFiles(_folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal);
        }
        string Relative(string file) { return Path.GetRelativePath(_folder, file).Replace('\\', '/'); }

        string FindFile(string assetName)
        {
            if (string.IsNullOrEmpty(assetName)) return null;
            string n = assetName.Replace('\\', '/');
            string stem = Path.GetFileNameWithoutExtension(n);
            string exact = null, byStem = null;
            foreach (var f in Files())
            {
                string rel = Relative(f);
                if (string.Equals(rel, n, StringComparison.OrdinalIgnoreCase) || n.EndsWith("/" + rel, StringComparison.OrdinalIgnoreCase) || rel.EndsWith("/" + n, StringComparison.OrdinalIgnoreCase)) { exact = f; break; }
                if (byStem == null && string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.OrdinalIgnoreCase)) byStem = f;
            }
            return exact ?? byStem;
        }

        public bool Contains(string assetName) { return FindFile(assetName) != null; }
        /// <summary>
        /// Names here are lowercased paths relative to the bundle folder, not the lowercased
        /// project asset paths that Unity returns.
        /// </summary>
        public string[] GetAllAssetNames() { return Files().Select(f => Relative(f).ToLowerInvariant()).ToArray(); }

        public Object LoadAsset(string assetName) { return LoadAsset(assetName, typeof(Object)); }
        public T LoadAsset<T>(string assetName) where T : Object { return (T)LoadAsset(assetName, typeof(T)); }
        public Object LoadAsset(string assetName, Type type)
        {
            if (assetName == null) throw new NullReferenceException("The input asset name cannot be null.");
            if (type == null) throw new NullReferenceException("The input type cannot be null.");
            string key = assetName.ToLowerInvariant() + "|" + type.FullName;
            Object o;
            if (_cache.TryGetValue(key, out o) && o != null) return o;
            o = assetResolver != null ? assetResolver(this, assetName, type) : null;
            if (o == null) { string f = FindFile(assetName); if (f != null) o = AssetFiles.Read(f, type); }
            // An asset the bundle lacks, or one whose file cannot be read as the type, gives a
            // blank placeholder here, where Unity returns null.
            if (o == null) o = AssetFiles.Placeholder(Path.GetFileNameWithoutExtension(assetName), type);
            _cache[key] = o;
            return o;
        }
        public AssetBundleRequest LoadAssetAsync(string name) { return new AssetBundleRequest(new[] { LoadAsset(name) }); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) { return new AssetBundleRequest(new[] { LoadAsset(name, typeof(T)) }); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest(new[] { LoadAsset(name, type) }); }

        public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }
        public T[] LoadAllAssets<T>() where T : Object { return LoadAllAssets(typeof(T)).Cast<T>().ToArray(); }
        /// <summary>Every file of the folder that can be read as the type.</summary>
        public Object[] LoadAllAssets(Type type)
        {
            var list = new List<Object>();
            foreach (var f in Files())
                if (AssetFiles.CanRead(f, type)) list.Add(LoadAsset(Relative(f), type));
            return list.ToArray();
        }
    }

    /// <summary>Reads asset files and makes placeholders (shared by bundles).</summary>
    internal static class AssetFiles
    {
        static readonly string[] imageExt = { ".png", ".jpg", ".jpeg" };
        static bool IsImage(string f) { return imageExt.Contains(Path.GetExtension(f).ToLowerInvariant()); }

        internal static bool CanRead(string file, Type type)
        {
            if (type == typeof(Object)) return true;
            if (typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite)) return IsImage(file);
            if (type == typeof(TextAsset)) return !IsImage(file);
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return Path.GetExtension(file).ToLowerInvariant() == ".json";
            return false;
        }

        internal static Object Read(string file, Type type)
        {
            string stem = Path.GetFileNameWithoutExtension(file);
            if (type == typeof(Object)) type = IsImage(file) ? typeof(Texture2D) : typeof(TextAsset);
            if (!CanRead(file, type)) return null;
            Object o;
            if (type == typeof(Sprite))
            {
                var tex = (Texture2D)Read(file, typeof(Texture2D));
                o = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
            else if (typeof(Texture).IsAssignableFrom(type))
            {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(File.ReadAllBytes(file));
                o = tex;
            }
            else if (type == typeof(TextAsset)) o = new TextAsset(File.ReadAllText(file));
            else
            {
                var so = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                o = so;
            }
            o.name = stem;
            return o;
        }

        static GameObject _templates;
        /// <summary>Asset templates live under this inactive root, so they get no frame messages and are not found in the scene.</summary>
        internal static Transform TemplateRoot
        {
            get
            {
                if (_templates == null)
                {
                    _templates = new GameObject("(asset templates)");
                    _templates.SetActive(false);
                    _templates.hideFlags = HideFlags.HideAndDontSave;
                    Object.DontDestroyOnLoad(_templates);
                }
                return _templates.transform;
            }
        }

        internal static Object Placeholder(string assetName, Type type)
        {
            Object o;
            if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
            {
                var go = new GameObject(assetName);
                go.transform.SetParent(TemplateRoot, false);
                if (type == typeof(GameObject) || type == typeof(Object)) return go;
                if (type == typeof(Transform)) return go.transform;
                return type.IsAbstract || type.IsInterface ? null : go.AddComponent(type);
            }
            if (type == typeof(Texture2D) || type == typeof(Texture)) o = new Texture2D(2, 2);
            else if (type == typeof(Sprite)) o = Sprite.Create(new Texture2D(2, 2), new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f));
            else if (type == typeof(TextAsset)) o = new TextAsset("");
            else if (type == typeof(AudioClip)) o = AudioClip.Create(assetName, 0, 1, 44100, false);
            else if (type == typeof(Material)) o = new Material(Shader.Find("Standard"));
            else if (typeof(ScriptableObject).IsAssignableFrom(type)) o = type.IsAbstract ? null : ScriptableObject.CreateInstance(type);
            else if (!type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null) o = (Object)Activator.CreateInstance(type);
            else o = null;
            if (o != null) o.name = assetName;
            return o;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; Complete(); }
        public AssetBundle assetBundle { get; private set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        readonly Object[] _assets;
        internal AssetBundleRequest(Object[] assets) { _assets = assets; Complete(); }
        public Object asset { get { return _assets.Length > 0 ? _assets[0] : null; } }
        public Object[] allAssets { get { return _assets; } }
    }

    public static class Caching
    {
        /// <summary>
        /// Caching always reports ready here. ClearCache deletes nothing and always returns true,
        /// whereas Unity's really clears the cache and can return false.
        /// </summary>
        public static bool ready { get { return true; } }
        public static bool ClearCache() { return true; }
    }
}
