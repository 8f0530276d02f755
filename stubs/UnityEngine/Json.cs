// Stand-in for UnityEngine.JsonUtility, handed on to Newtonsoft.Json with a contract resolver that writes what
// Unity writes: public and [SerializeField] fields (bases first), no properties, no engine-object references,
// nulls written as "" / [] / a fresh instance, enums as numbers; missing fields keep their initialisers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// One serializer, built once, serves both directions, and its resolver takes each class's
    /// members from Fields, so the same filter governs what ToJson writes and what FromJson fills.
    /// Written values pass through FillNulls. Objects being read are made by New, which runs a
    /// parameterless constructor, public or not, and otherwise creates the object without running
    /// any constructor.
    /// </summary>
    public static class JsonUtility
    {
        static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            DateParseHandling = DateParseHandling.None,
        });

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var t = obj.GetType();
            if (t.IsPrimitive || t.IsEnum || obj is string || obj is System.Collections.IEnumerable) return "{}";
            var sw = new StringWriter(CultureInfo.InvariantCulture);
            using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                Serializer.Serialize(w, obj);
            return sw.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (type.IsAbstract || typeof(Object).IsAssignableFrom(type) || type.IsPrimitive || type == typeof(string))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            try
            {
                using (var r = new JsonTextReader(new StringReader(json)))
                    return Serializer.Deserialize(r, type);
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        class UnityContractResolver : DefaultContractResolver
        {
            protected override JsonContract CreateContract(Type type)
            {
                var contract = base.CreateContract(type);
                if (contract is JsonObjectContract o && !type.IsValueType)
                {
                    o.DefaultCreator = () => New(type);
                    o.DefaultCreatorNonPublic = false;
                }
                return contract;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var list = new List<JsonProperty>();
                foreach (var f in Fields(type))
                {
                    if (list.Any(p => p.PropertyName == f.Name)) continue;
                    var p = CreateProperty(f, memberSerialization);
                    p.Readable = p.Writable = true;
                    p.Ignored = false;
                    p.ValueProvider = new FillNulls(p.ValueProvider, f.FieldType);
                    list.Add(p);
                }
                return list;
            }
        }

        /// Writes a null string/array/list/serializable class field as Unity does: "", [], or a fresh instance.
        class FillNulls : IValueProvider
        {
            readonly IValueProvider _inner;
            readonly Type _type;
            public FillNulls(IValueProvider inner, Type type) { _inner = inner; _type = type; }
            public void SetValue(object target, object value) => _inner.SetValue(target, value);
            public object GetValue(object target) => _inner.GetValue(target) ?? Empty(_type);

            static object Empty(Type t) =>
                t == typeof(string) ? "" :
                t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) :
                Reaches(t, t, new HashSet<Type>()) ? null : New(t);
        }

        static object New(Type t)
        {
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        /// The fields Unity serializes, base classes first (engine base classes contribute none).
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                if (!(t.Namespace == "UnityEngine" && typeof(Object).IsAssignableFrom(t))) chain.Insert(0, t);
            return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly && IsSerializable(f.FieldType));
        }

        static Type Element(Type t) =>
            t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : t;

        static bool IsSerializable(Type t)
        {
            if (t.IsArray && t.GetArrayRank() != 1) return false;
            var e = Element(t);
            if (e.IsPrimitive || e.IsEnum || e == typeof(string)) return true;
            if (e != t && Element(e) != e) return false;  // no nested lists/arrays
            return !typeof(Object).IsAssignableFrom(e) && !e.IsAbstract && !e.ContainsGenericParameters
                && !(e.Namespace ?? "").StartsWith("System")
                && ((e.Attributes & TypeAttributes.Serializable) != 0 || e.IsValueType && e.Namespace == "UnityEngine");
        }

        /// True when a field path leads from 'from' back to 'target' (filling such nulls would never end).
        static bool Reaches(Type from, Type target, HashSet<Type> seen) =>
            !from.IsPrimitive && from != typeof(string) && Fields(from).Select(f => Element(f.FieldType))
                .Any(e => e == target || seen.Add(e) && Reaches(e, target, seen));
    }
}
