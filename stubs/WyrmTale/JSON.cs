// Stand-in for the WyrmTale JSON class (WyrmTale.JSON), not the library itself.
// A JSON object: named fields that can be read, written, and turned into or read from JSON text.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace WyrmTale
{
    public class JSON
    {
        public Dictionary<string, object> fields = new Dictionary<string, object>();

        public object this[string fieldName]
        {
            get { object v; return fields.TryGetValue(fieldName, out v) ? v : null; }
            set { fields[fieldName] = value; }
        }

        /// <summary>The object as JSON text; setting it replaces all fields with those parsed from the text.</summary>
        public string serialized
        {
            get { return JsonSerializer.Serialize(Plain(this)); }
            set
            {
                fields.Clear();
                if (string.IsNullOrEmpty(value)) return;
                using (var doc = JsonDocument.Parse(value))
                {
                    if (doc.RootElement.ValueKind != JsonValueKind.Object)
                        throw new FormatException("JSON text is not an object");
                    foreach (var p in doc.RootElement.EnumerateObject()) fields[p.Name] = Convert(p.Value);
                }
            }
        }

        public override string ToString() { return serialized; }

        // Nested JSON objects become plain dictionaries (and arrays stay arrays) for writing.
        private static object Plain(object value)
        {
            var json = value as JSON;
            if (json != null)
            {
                var d = new Dictionary<string, object>();
                foreach (var kv in json.fields) d[kv.Key] = Plain(kv.Value);
                return d;
            }
            var array = value as object[];
            if (array != null)
            {
                var a = new object[array.Length];
                for (int i = 0; i < a.Length; i++) a[i] = Plain(array[i]);
                return a;
            }
            return value;
        }

        private static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var o = new JSON();
                    foreach (var p in e.EnumerateObject()) o.fields[p.Name] = Convert(p.Value);
                    return o;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (var item in e.EnumerateArray()) list.Add(Convert(item));
                    return list.ToArray();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    long l; if (e.TryGetInt64(out l)) return l;
                    return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
