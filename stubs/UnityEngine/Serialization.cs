// Stand-in for the engine's serialization rules, shared by Instantiate, the placeholder filling and JsonUtility:
// which fields are serialized (public or [SerializeField], not static, readonly or [NonSerialized]) and which
// field types the engine can serialize.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serialization
    {
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> _all = new ConcurrentDictionary<Type, FieldInfo[]>();
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> _serialized = new ConcurrentDictionary<Type, FieldInfo[]>();

        private const BindingFlags DeclaredFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static bool IsStubType(Type type)
        {
            return type.Assembly == typeof(Object).Assembly;
        }

        // The engine's own base classes, whose fields are the stand-in's bookkeeping.
        internal static bool IsEngineBase(Type type)
        {
            return type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour)
                || type == typeof(MonoBehaviour) || type == typeof(object) || type == typeof(ValueType);
        }

        // Fields of type and its bases (base classes first, as the engine writes them), stopping at the
        // engine's base classes.
        internal static FieldInfo[] AllFields(Type type)
        {
            return _all.GetOrAdd(type, t =>
            {
                List<Type> chain = new List<Type>();
                for (Type c = t; c != null && !IsEngineBase(c); c = c.BaseType)
                {
                    chain.Insert(0, c);
                }
                List<FieldInfo> fields = new List<FieldInfo>();
                foreach (Type c in chain)
                {
                    fields.AddRange(c.GetFields(DeclaredFields));
                }
                return fields.ToArray();
            });
        }

        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
            {
                return false;
            }
            return IsSerializableType(f.FieldType);
        }

        internal static FieldInfo[] SerializedFields(Type type)
        {
            return _serialized.GetOrAdd(type, t => Array.FindAll(AllFields(t), IsSerializedField));
        }

        internal static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        internal static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 ? type.GetElementType() : null;
            }
            return IsList(type) ? type.GetGenericArguments()[0] : null;
        }

        internal static bool IsSerializableType(Type type)
        {
            Type element = ElementType(type);
            if (element != null)
            {
                return ElementType(element) == null && !element.IsArray && IsSerializableSingle(element);
            }
            return !type.IsArray && IsSerializableSingle(type);
        }

        private static bool IsSerializableSingle(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(type) || typeof(Events.UnityEventBase).IsAssignableFrom(type))
            {
                return true;
            }
            // Abstract and interface types are never serializable here, unlike Unity, which
            // serializes them in fields marked [SerializeReference].
            if (type.IsAbstract || type.IsInterface || type.IsPointer || typeof(Delegate).IsAssignableFrom(type))
            {
                return false;
            }
            // The runtime's own types (Dictionary, HashSet, DateTime...) are not serialized by the engine.
            if (type.Assembly == typeof(object).Assembly || (type.Namespace != null && type.Namespace.StartsWith("System")))
            {
                return false;
            }
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        // A plain [Serializable] class or struct (not an engine Object, not a collection).
        internal static bool IsSerializableObjectType(Type type)
        {
            return !typeof(Object).IsAssignableFrom(type) && !type.IsPrimitive && !type.IsEnum && type != typeof(string)
                && ElementType(type) == null && !type.IsArray && IsSerializableSingle(type);
        }

        internal static object NewInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return null;
            }
        }
    }
}
