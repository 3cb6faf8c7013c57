// Stand-in for the game engine's Material and Shader (not the engine): properties are kept in dictionaries, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();
        static readonly Dictionary<string, object> globals = new Dictionary<string, object>();
        public int renderQueue { get; internal set; } = 2000;

        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            // Unlike Unity, where an unknown shader name gives null, any non-empty name creates
            // and caches a new shader, so a misspelt name never fails here.
            if (!byName.TryGetValue(name, out Shader s)) byName[name] = s = new Shader { name = name };
            return s;
        }
        public static void SetGlobalColor(string name, Color value) => globals[name] = value;
        public static void SetGlobalTexture(string name, Texture value) => globals[name] = value;
        public static void SetGlobalVector(string name, Vector4 value) => globals[name] = value;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
        readonly List<string> keywords = new List<string>();
        int queue = -1;
        internal Renderer instanceOwner;
        Shader shaderRef;

        public Material(Shader shader) { shaderRef = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            if (ReferenceEquals(source, null)) return;
            shaderRef = source.shaderRef; name = source.name; queue = source.queue;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
            foreach (var kv in source.vectors) vectors[kv.Key] = kv.Value;
            foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
            foreach (var kv in source.offsets) offsets[kv.Key] = kv.Value;
            foreach (var kv in source.scales) scales[kv.Key] = kv.Value;
            keywords.AddRange(source.keywords);
        }

        public Shader shader { get => shaderRef; set => shaderRef = value; }
        public int renderQueue { get => queue >= 0 ? queue : (shaderRef != null ? shaderRef.renderQueue : 2000); set => queue = value; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

        /// <summary>
        /// Unlike Unity, where HasProperty depends on the shader's declared properties, this is
        /// true for any colour, float, vector or texture name once it has been set, and always for
        /// _Color and _MainTex.
        /// </summary>
        public bool HasProperty(string n) => colors.ContainsKey(n) || floats.ContainsKey(n) || vectors.ContainsKey(n) || textures.ContainsKey(n) || n == "_Color" || n == "_MainTex";
        public void SetColor(string n, Color value) => colors[n] = value;
        public Color GetColor(string n) => colors.TryGetValue(n, out Color c) ? c : (n == "_Color" ? Color.white : default(Color));
        public void SetFloat(string n, float value) => floats[n] = value;
        public float GetFloat(string n) => floats.TryGetValue(n, out float f) ? f : 0f;
        public void SetInt(string n, int value) => floats[n] = value;
        public int GetInt(string n) => (int)GetFloat(n);
        public void SetVector(string n, Vector4 value) => vectors[n] = value;
        public Vector4 GetVector(string n) => vectors.TryGetValue(n, out Vector4 v) ? v : default(Vector4);
        public void SetTexture(string n, Texture value) => textures[n] = value;
        public Texture GetTexture(string n) => textures.TryGetValue(n, out Texture t) ? t : null;
        public void SetTextureOffset(string n, Vector2 value) => offsets[n] = value;
        public Vector2 GetTextureOffset(string n) => offsets.TryGetValue(n, out Vector2 v) ? v : Vector2.zero;
        public void SetTextureScale(string n, Vector2 value) => scales[n] = value;
        public Vector2 GetTextureScale(string n) => scales.TryGetValue(n, out Vector2 v) ? v : Vector2.one;
        public void EnableKeyword(string keyword) { if (!keywords.Contains(keyword)) keywords.Add(keyword); }
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
    }
}
