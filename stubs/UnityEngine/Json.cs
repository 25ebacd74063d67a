// Stand-in for the engine's JsonUtility, handing on to Newtonsoft.Json under the engine's rules: public and
// [SerializeField] fields only (no properties, dictionaries, static or [NonSerialized] fields), nested types only
// if [Serializable], enums as integers, null strings written as "", null lists and arrays as [], null nested
// objects as a default instance; on reading, keys missing from the text keep the object's defaults.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        // The engine stops nesting at this depth.
        private const int MaxDepth = 10;

        private static readonly JsonSerializer _reader = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnlyResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            FloatParseHandling = FloatParseHandling.Double,
        });

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            JObject root = WriteObject(obj, 0);
            StringWriter text = new StringWriter();
            using (JsonTextWriter writer = new JsonTextWriter(text))
            {
                writer.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                writer.Indentation = 4;
                root.WriteTo(writer);
            }
            return text.ToString();
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return default(T);
            }
            object target = Create(typeof(T));
            Populate(json, target);
            return (T)target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException("objectToOverwrite");
            }
            if (!string.IsNullOrWhiteSpace(json))
            {
                Populate(json, objectToOverwrite);
            }
        }

        private static void Populate(string json, object target)
        {
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
                {
                    reader.Read();
                    if (reader.TokenType != JsonToken.StartObject)
                    {
                        throw new ArgumentException("JSON must represent an object type.");
                    }
                    _reader.Populate(reader, target);
                }
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        // Runs the default constructor when there is one (so field initializers give the defaults).
        internal static object Create(Type type)
        {
            return Serialization.NewInstance(type) ?? RuntimeHelpers.GetUninitializedObject(type);
        }

        private static readonly ConcurrentDictionary<Type, FieldInfo[]> _jsonFields = new ConcurrentDictionary<Type, FieldInfo[]>();

        // The fields JsonUtility writes and reads: engine object references and events are left out.
        internal static FieldInfo[] JsonFields(Type type)
        {
            // The engine writes a field that refers to an engine object as that object's instance
            // ID, so text from this stub can lack keys the engine would write.
            return _jsonFields.GetOrAdd(type, t => Array.FindAll(Serialization.SerializedFields(t), f =>
            {
                Type v = Serialization.ElementType(f.FieldType) ?? f.FieldType;
                return !typeof(Object).IsAssignableFrom(v) && !typeof(Events.UnityEventBase).IsAssignableFrom(v);
            }));
        }

        private static JObject WriteObject(object obj, int depth)
        {
            JObject o = new JObject();
            foreach (FieldInfo f in JsonFields(obj.GetType()))
            {
                JToken value = WriteValue(f.GetValue(obj), f.FieldType, depth + 1);
                if (value != null)
                {
                    o[f.Name] = value;
                }
            }
            return o;
        }

        private static JToken WriteValue(object value, Type type, int depth)
        {
            if (type == typeof(string))
            {
                return new JValue((string)value ?? "");
            }
            if (type.IsEnum)
            {
                return new JValue(Convert.ToInt64(value));
            }
            if (type == typeof(char))
            {
                return new JValue((int)(char)value);
            }
            if (type.IsPrimitive)
            {
                return new JValue(value);
            }
            Type element = Serialization.ElementType(type);
            if (element != null)
            {
                JArray array = new JArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        array.Add(WriteValue(item, element, depth) ?? new JObject());
                    }
                }
                return array;
            }
            if (depth > MaxDepth)
            {
                return null;
            }
            return WriteObject(value ?? Create(type), depth);
        }

        private sealed class FieldsOnlyResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return new List<MemberInfo>(JsonFields(objectType));
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }

            // As the engine: make the object with its default constructor (or none), never a parameterized one.
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                contract.CreatorParameters.Clear();
                contract.OverrideCreator = args => Create(objectType);
                return contract;
            }
        }
    }
}
