// Stand-in for the engine's Instantiate: a deep copy of an object tree. The copies get new components of the
// same types; stand-in types copy all their fields, the project's types their serialized fields; references to
// objects inside the copied tree point to the copies; event listeners added at run time are not copied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const int MaxDepth = 10;

        internal static Object Instantiate(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject;
            if (original is Component component)
            {
                source = component.gameObject;
            }
            // The engine can also instantiate objects that are neither GameObjects nor components,
            // such as a ScriptableObject or a Material; here they throw NotSupportedException.
            if (source == null)
            {
                throw new NotSupportedException("Instantiate of " + original.GetType().Name + " is not supported by the stand-in.");
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CopyTree(source, map, pairs);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                if (pair.Key is Transform t)
                {
                    ((Transform)pair.Value).CopyLocal(t);
                }
                else
                {
                    CopyFields(pair.Key, pair.Value, map, 0);
                    if (pair.Key is Behaviour b)
                    {
                        ((Behaviour)pair.Value).SetEnabledQuietly(b.enabled);
                    }
                }
            }

            if (parent != null)
            {
                copy.transform.AttachQuietly(parent);
            }
            if (placed)
            {
                copy.transform.SetPositionAndRotation(position, rotation);
            }
            Engine.AddedByInstantiate(pairs);
            Engine.RefreshTree(copy);
            return (Object)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map,
            List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = new GameObject(source.name);
            copy.IsPlaceholder = source.IsPlaceholder;
            copy.hideFlags = source.hideFlags;
            copy.SetActiveQuietly(source.activeSelf);
            map[source] = copy;
            foreach (Component c in source.Components)
            {
                if (c.IsDestroyed)
                {
                    continue;
                }
                Component cc = c is Transform ? copy.transform : Engine.Construct(copy, c.GetType());
                if (!(c is Transform))
                {
                    copy.Components.Add(cc);
                    Engine.Register(cc);
                }
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in source.transform.Children)
            {
                if (!child.IsDestroyed)
                {
                    GameObject childCopy = CopyTree(child.gameObject, map, pairs);
                    childCopy.transform.AttachQuietly(copy.transform);
                }
            }
            return copy;
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in Serialization.AllFields(source.GetType()))
            {
                bool stub = Serialization.IsStubType(f.DeclaringType);
                if (f.IsStatic || f.IsLiteral || (!stub && !Serialization.IsSerializedField(f)))
                {
                    continue;
                }
                f.SetValue(target, CopyValue(f.GetValue(source), map, depth + 1));
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object o)
            {
                object copy;
                return map.TryGetValue(o, out copy) ? copy : o;
            }
            Type type = value.GetType();
            if (type.IsValueType || value is string)
            {
                return value;
            }
            if (value is Events.UnityEventBase)
            {
                return Serialization.NewInstance(type) ?? value;
            }
            if (depth > MaxDepth)
            {
                return value;
            }
            if (value is Array array && array.Rank == 1)
            {
                Array result = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    result.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return result;
            }
            if (Serialization.IsList(type))
            {
                IList result = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    result.Add(CopyValue(item, map, depth + 1));
                }
                return result;
            }
            if (Serialization.IsSerializableObjectType(type))
            {
                object result = Serialization.NewInstance(type);
                if (result != null)
                {
                    CopyFields(value, result, map, depth);
                    return result;
                }
            }
            // Anything else (a stand-in's dictionary, a delegate...) is shared, not copied.
            return value;
        }
    }
}
