// Stand-in for the game engine's JsonUtility (not the engine): JSON of public and [SerializeField] fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        static bool IsEngineBase(Type t) => t == null || t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component)
            || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);

        static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out var fs)) return fs;
            var chain = new List<Type>();
            for (var t = type; !IsEngineBase(t); t = t.BaseType) chain.Insert(0, t);
            var list = new List<FieldInfo>();
            foreach (var t in chain)
                foreach (var f in t.GetFields(Flags))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || f.IsLiteral) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (Supported(f.FieldType)) list.Add(f);
                }
            return cache[type] = list.ToArray();
        }
        static Type ElementOf(Type t) => t.IsArray ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        static bool Plain(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || typeof(Object).IsAssignableFrom(t);
        static bool Supported(Type t)
        {
            if (Plain(t)) return true;
            var e = ElementOf(t);
            if (e != null) return ElementOf(e) == null && Supported(e);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
        }

        // ---- writing ----
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var t = obj.GetType();
            // Unlike Unity, there is no engine-type check here: Unity's ToJson throws
            // ArgumentException for a UnityEngine.Object that is neither a MonoBehaviour nor a
            // ScriptableObject. This stub instead writes any Object subclass, such as a GameObject
            // or Transform, with its fields.
            if (Plain(t) && !(obj is Object) || ElementOf(t) != null) throw new ArgumentException("JSON must represent an object type.");
            var sb = new StringBuilder();
            WriteObject(sb, obj, prettyPrint, 0);
            return sb.ToString();
        }
        static void Indent(StringBuilder sb, bool pretty, int depth) { if (pretty) sb.Append('\n').Append(' ', depth * 4); }
        static void WriteObject(StringBuilder sb, object obj, bool pretty, int depth)
        {
            sb.Append('{');
            bool first = true;
            foreach (var f in Fields(obj.GetType()))
            {
                if (!first) sb.Append(',');
                first = false;
                Indent(sb, pretty, depth + 1);
                WriteString(sb, f.Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, f.GetValue(obj), f.FieldType, pretty, depth + 1);
            }
            if (!first) Indent(sb, pretty, depth);
            sb.Append('}');
        }
        static void WriteValue(StringBuilder sb, object v, Type t, bool pretty, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t))
            {
                var o = v as Object;
                sb.Append("{\"instanceID\":").Append(o == null ? 0 : o.GetInstanceID()).Append('}');
                return;
            }
            if (t == typeof(string)) { WriteString(sb, (string)v ?? ""); return; }
            if (t == typeof(bool)) { sb.Append((bool)v ? "true" : "false"); return; }
            if (t.IsEnum) { sb.Append(Convert.ToInt64(v, Inv).ToString(Inv)); return; }
            if (t == typeof(float)) { sb.Append(Num((float)v)); return; }
            if (t == typeof(double)) { sb.Append(((double)v).ToString("R", Inv)); return; }
            if (t == typeof(char)) { sb.Append(((int)(char)v).ToString(Inv)); return; }
            if (t.IsPrimitive || t == typeof(decimal)) { sb.Append(Convert.ToString(v, Inv)); return; }
            var et = ElementOf(t);
            if (et != null)
            {
                sb.Append('[');
                int i = 0;
                if (v != null)
                    foreach (var e in (IEnumerable)v)
                    {
                        if (i++ > 0) sb.Append(',');
                        Indent(sb, pretty, depth + 1);
                        WriteValue(sb, e, et, pretty, depth + 1);
                    }
                if (i > 0) Indent(sb, pretty, depth);
                sb.Append(']');
                return;
            }
            WriteObject(sb, v ?? New(t), pretty, depth);
        }
        static string Num(float f)
        {
            if (float.IsNaN(f) || float.IsInfinity(f)) return "0";
            return f.ToString("R", Inv);
        }
        static readonly JsonSerializerOptions Relaxed = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static void WriteString(StringBuilder sb, string s) => sb.Append(JsonSerializer.Serialize(s, Relaxed));

        // ---- reading ----
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // Only Object subclasses are rejected here. Unity also throws ArgumentNullException
            // for a null type and this same ArgumentException for an abstract type. In this stub a
            // null type instead fails inside New.
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var obj = New(type);
            FromJsonOverwrite(json, obj);
            return obj;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            // A null objectToOverwrite returns silently in this stub, while Unity throws
            // ArgumentNullException. Unity also refuses engine Objects other than MonoBehaviour
            // and ScriptableObject, which this stub overwrites like any other object.
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            JsonNode node;
            try { node = JsonNode.Parse(json, null, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
            if (!(node is JsonObject o)) throw new ArgumentException("JSON must represent an object type.");
            ReadObject(o, objectToOverwrite);
        }
        static void ReadObject(JsonObject o, object target)
        {
            foreach (var f in Fields(target.GetType()))
                if (o.TryGetPropertyValue(f.Name, out var n)) f.SetValue(target, Read(n, f.FieldType, f.GetValue(target)));
        }
        static object Read(JsonNode n, Type t, object current)
        {
            if (typeof(Object).IsAssignableFrom(t)) return current;
            if (n == null) return t == typeof(string) ? null : t.IsValueType ? Activator.CreateInstance(t) : current;
            if (t == typeof(string)) return n is JsonValue sv && sv.TryGetValue<string>(out var s) ? s : n.ToJsonString();
            if (t == typeof(bool)) return n is JsonValue bv && bv.TryGetValue<bool>(out var b) ? b : Convert.ToDouble(Scalar(n), Inv) != 0;
            if (t.IsEnum)
            {
                var sc = Scalar(n);
                if (n is JsonValue ev && ev.TryGetValue<string>(out var es) && !double.TryParse(es, NumberStyles.Float, Inv, out _)) return Enum.Parse(t, es, true);
                return Enum.ToObject(t, Convert.ToInt64(Convert.ToDouble(sc, Inv)));
            }
            if (t == typeof(char)) return (char)Convert.ToInt32(Convert.ToDouble(Scalar(n), Inv));
            if (t.IsPrimitive || t == typeof(decimal))
            {
                var d = Scalar(n);
                if (t == typeof(float) || t == typeof(double) || t == typeof(decimal)) return Convert.ChangeType(Convert.ToDouble(d, Inv), t, Inv);
                return Convert.ChangeType(Math.Truncate(Convert.ToDouble(d, Inv)), t, Inv);
            }
            var et = ElementOf(t);
            if (et != null)
            {
                var items = new List<object>();
                if (n is JsonArray arr) foreach (var e in arr) items.Add(Read(e, et, null));
                if (t.IsArray)
                {
                    var a = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                var l = (IList)Activator.CreateInstance(t);
                foreach (var i in items) l.Add(i);
                return l;
            }
            if (!(n is JsonObject jo)) return current;
            var target = current ?? New(t);
            ReadObject(jo, target);
            return target;
        }
        static string Scalar(JsonNode n)
        {
            if (n is JsonValue v)
            {
                if (v.TryGetValue<string>(out var s)) return string.IsNullOrEmpty(s) ? "0" : s;
                if (v.TryGetValue<bool>(out var b)) return b ? "1" : "0";
            }
            return n.ToJsonString();
        }
        static object New(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (typeof(ScriptableObject).IsAssignableFrom(t)) return ScriptableObject.CreateInstance(t);
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }
    }
}
