// Stands in for Unity's JsonUtility: public and [SerializeField] fields, nested [Serializable] types, arrays/lists, enums as ints.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint }))
                WriteObject(w, obj, 0);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object o = Activator.CreateInstance(type, true);
            // Malformed text throws the JsonException of System.Text.Json here, while Unity throws
            // an ArgumentException with a JSON parse error message.
            using var doc = JsonDocument.Parse(json);
            ReadObject(doc.RootElement, ref o);
            return o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            using var doc = JsonDocument.Parse(json);
            ReadObject(doc.RootElement, ref objectToOverwrite);
        }

        // The fields Unity serializes, base class fields first.
        static List<FieldInfo> Fields(Type t)
        {
            var chain = new List<Type>();
            for (Type c = t; c != null && c != typeof(object) && c.Assembly != typeof(Object).Assembly; c = c.BaseType) chain.Insert(0, c);
            if (t.Assembly == typeof(Object).Assembly && t.IsValueType) chain.Add(t);
            var l = new List<FieldInfo>();
            foreach (var c in chain)
                foreach (var f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Supported(f.FieldType)) l.Add(f);
            return l;
        }

        static bool Supported(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            Type e = Element(t);
            if (e != null) return Element(e) == null && Supported(e);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
        }
        static Type Element(Type t) =>
            t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static void WriteObject(Utf8JsonWriter w, object o, int depth)
        {
            w.WriteStartObject();
            foreach (var f in Fields(o.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.FieldType, f.GetValue(o), depth);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, Type t, object v, int depth)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (t == typeof(float)) w.WriteRawValue(((float)v).ToString("R", CultureInfo.InvariantCulture));
            else if (t == typeof(double)) w.WriteRawValue(((double)v).ToString("R", CultureInfo.InvariantCulture));
            else if (t == typeof(char)) w.WriteNumberValue((char)v);
            else if (t.IsPrimitive) w.WriteRawValue(Convert.ToString(v, CultureInfo.InvariantCulture));
            else if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", v is Object uo && uo ? uo.GetInstanceID() : 0);
                w.WriteEndObject();
            }
            else if (Element(t) is Type e)
            {
                w.WriteStartArray();
                if (v != null) foreach (var item in (IEnumerable)v) WriteValue(w, e, item, depth);
                w.WriteEndArray();
            }
            else if (v == null && depth >= 10) w.WriteNullValue();
            else WriteObject(w, v ?? Activator.CreateInstance(t, true), depth + 1);
        }

        static void ReadObject(JsonElement json, ref object target)
        {
            if (json.ValueKind != JsonValueKind.Object) return;
            foreach (var f in Fields(target.GetType()))
            {
                if (!json.TryGetProperty(f.Name, out var j) || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                f.SetValue(target, ReadValue(j, f.FieldType, f.GetValue(target)));
            }
        }

        static object ReadValue(JsonElement j, Type t, object current)
        {
            if (t == typeof(string)) return j.ValueKind == JsonValueKind.String ? j.GetString() : current;
            if (t == typeof(bool)) return j.ValueKind == JsonValueKind.True || (j.ValueKind == JsonValueKind.Number && j.GetDouble() != 0);
            if (t.IsEnum) return Enum.ToObject(t, j.GetInt64());
            if (t.IsPrimitive)
                return j.ValueKind == JsonValueKind.Number ? Convert.ChangeType(j.GetDouble(), t, CultureInfo.InvariantCulture) : current;
            if (typeof(Object).IsAssignableFrom(t)) return current;
            if (Element(t) is Type e)
            {
                if (j.ValueKind != JsonValueKind.Array) return current;
                var items = new List<object>();
                foreach (var item in j.EnumerateArray()) items.Add(ReadValue(item, e, e.IsValueType ? Activator.CreateInstance(e) : null));
                if (t.IsArray)
                {
                    var a = Array.CreateInstance(e, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                var l = (IList)Activator.CreateInstance(t);
                foreach (var i in items) l.Add(i);
                return l;
            }
            if (j.ValueKind != JsonValueKind.Object) return current;
            object o = current ?? Activator.CreateInstance(t, true);
            ReadObject(j, ref o);
            return o;
        }
    }
}
