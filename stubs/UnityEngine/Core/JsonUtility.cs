// Stand-in for UnityEngine.JsonUtility: public and [SerializeField] fields in declaration order,
// nested [Serializable] classes, arrays and List<T>.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            if (obj == null)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            WriteObject(sb, obj, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            // Malformed JSON throws the System.Text.Json exception from Parse. Unity throws an
            // ArgumentException reporting a JSON parse error instead.
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                // A type derived from UnityEngine.Object, such as a MonoBehaviour or
                // ScriptableObject, is created and filled here like any other. Unity refuses to
                // deserialize into new instances of such types and throws, leaving
                // FromJsonOverwrite as the only way to fill them.
                object obj = Create(type);
                Fill(obj, doc.RootElement);
                return obj;
            }
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                Fill(objectToOverwrite, doc.RootElement);
            }
        }

        // Base class fields first, each class in declaration order.
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .OrderBy(f => f.MetadataToken)).Where(Cloner.IsSerialized);
        }

        // With a parameterless constructor that one is used; otherwise the constructor with the fewest
        // parameters runs with default arguments, so field initializers apply; else a blank object.
        static object Create(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            ConstructorInfo ctor = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .OrderBy(c => c.GetParameters().Length).FirstOrDefault();
            if (ctor != null)
            {
                try
                {
                    return ctor.Invoke(ctor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray());
                }
                catch (TargetInvocationException)
                {
                }
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        static void Fill(object obj, JsonElement e)
        {
            if (e.ValueKind != JsonValueKind.Object)
            {
                return;
            }
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (e.TryGetProperty(f.Name, out JsonElement v))
                {
                    f.SetValue(obj, Read(v, f.FieldType));
                }
            }
        }

        static object Read(JsonElement v, Type type)
        {
            if (type == typeof(string))
            {
                return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Null ? null : v.GetRawText();
            }
            if (type == typeof(bool))
            {
                return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, v.ValueKind == JsonValueKind.Number ? v.GetInt64() : 0L);
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                if (v.ValueKind != JsonValueKind.Number)
                {
                    return Activator.CreateInstance(type);
                }
                if (type == typeof(long) || type == typeof(ulong))
                {
                    return Convert.ChangeType(v.TryGetInt64(out long l) ? l : (long)v.GetDouble(), type);
                }
                double d = v.GetDouble();
                return type == typeof(float) || type == typeof(double) || type == typeof(decimal) ? Convert.ChangeType(d, type) : Convert.ChangeType(Math.Truncate(d), type);
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                if (v.ValueKind == JsonValueKind.Array)
                {
                    foreach (JsonElement item in v.EnumerateArray())
                    {
                        list.Add(Read(item, et));
                    }
                }
                if (!type.IsArray)
                {
                    return list;
                }
                Array arr = Array.CreateInstance(et, list.Count);
                list.CopyTo(arr, 0);
                return arr;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return null;
            }
            object obj = Create(type);
            Fill(obj, v);
            return obj;
        }

        static void WriteObject(StringBuilder sb, object obj, int depth)
        {
            sb.Append('{');
            bool first = true;
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                WriteString(sb, f.Name);
                sb.Append(':');
                WriteValue(sb, f.GetValue(obj), f.FieldType, depth + 1);
            }
            sb.Append('}');
        }

        // Null strings, lists and nested classes are written as "", [] and a default object, as Unity does.
        static void WriteValue(StringBuilder sb, object v, Type type, int depth)
        {
            if (type == typeof(string))
            {
                WriteString(sb, (string)v ?? "");
            }
            else if (type == typeof(bool))
            {
                sb.Append((bool)v ? "true" : "false");
            }
            else if (type.IsEnum)
            {
                sb.Append(Convert.ToInt64(v).ToString(CultureInfo.InvariantCulture));
            }
            else if (type == typeof(float))
            {
                sb.Append(((float)v).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (type == typeof(double))
            {
                sb.Append(((double)v).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (type.IsPrimitive)
            {
                sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture));
            }
            else if (v is IList list || type.IsArray || typeof(IList).IsAssignableFrom(type))
            {
                Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                sb.Append('[');
                int i = 0;
                foreach (object item in (IEnumerable)v ?? Array.Empty<object>())
                {
                    sb.Append(i++ > 0 ? "," : "");
                    WriteValue(sb, item, et, depth);
                }
                sb.Append(']');
            }
            else if (typeof(Object).IsAssignableFrom(type))
            {
                sb.Append("{\"instanceID\":").Append(v is Object o && o ? o.GetInstanceID() : 0).Append('}');
            }
            else if (depth > 10)
            {
                sb.Append("{}");
            }
            else
            {
                WriteObject(sb, v ?? Create(type), depth);
            }
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"':
                        sb.Append("\\\"");
                        break;
                    case '\\':
                        sb.Append("\\\\");
                        break;
                    case '\n':
                        sb.Append("\\n");
                        break;
                    case '\r':
                        sb.Append("\\r");
                        break;
                    case '\t':
                        sb.Append("\\t");
                        break;
                    default:
                        if (c < 0x20)
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
