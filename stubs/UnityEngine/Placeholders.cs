// Stand-in for the scene's content: objects made by the engine in place of the editor-built scene and prefabs
// (placeholders) make a missing child on Find, add a missing component on GetComponent, and fill the serialized
// fields of components added to them, as the scene file would have.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        private const int MaxDepth = 8;
        private static int _depth;

        internal static Transform MakeChild(Transform parent, string name)
        {
            GameObject go = new GameObject(name);
            go.IsPlaceholder = true;
            go.transform.AttachQuietly(parent);
            return go.transform;
        }

        private static Transform FindOrMakeChild(Transform parent, string name)
        {
            return parent.FindChild(name) ?? MakeChild(parent, name);
        }

        // The component GetComponent<type>() adds on a placeholder; for an abstract type, the one named by
        // [PlaceholderDefault], else none.
        internal static Component AddFor(GameObject go, Type type)
        {
            Type concrete = type;
            if (type.IsAbstract || type.IsInterface)
            {
                PlaceholderDefaultAttribute def = (PlaceholderDefaultAttribute)Attribute.GetCustomAttribute(type, typeof(PlaceholderDefaultAttribute), false);
                concrete = def == null ? null : def.Type;
            }
            if (concrete == null || !typeof(Component).IsAssignableFrom(concrete) || concrete.IsAbstract || !type.IsAssignableFrom(concrete))
            {
                return null;
            }
            return go.AddComponent(concrete);
        }

        // Fills the still-null serialized fields of a component just added to a placeholder.
        internal static void FillFields(Component c)
        {
            if (_depth >= MaxDepth)
            {
                return;
            }
            _depth++;
            try
            {
                foreach (FieldInfo f in Serialization.AllFields(c.GetType()))
                {
                    if (!Serialization.IsSerializedField(f) || f.IsDefined(typeof(NoPlaceholderFill), false))
                    {
                        continue;
                    }
                    object value = f.GetValue(c);
                    if (value != null)
                    {
                        continue;
                    }
                    value = MakeValue(c, f.FieldType, f.Name);
                    if (value != null)
                    {
                        f.SetValue(c, value);
                    }
                }
            }
            finally
            {
                _depth--;
            }
        }

        private static object MakeValue(Component owner, Type type, string name)
        {
            if (type == typeof(GameObject))
            {
                return FindOrMakeChild(owner.transform, name).gameObject;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return FindOrMakeChild(owner.transform, name);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (!Serialization.IsStubType(type))
                {
                    if (Engine.RuntimeTypes.Contains(type))
                    {
                        return null;
                    }
                    // A project component: the one live instance, made once.
                    Component live = Engine.FindLive(type);
                    if (live != null)
                    {
                        return live;
                    }
                }
                GameObject child = FindOrMakeChild(owner.transform, name).gameObject;
                return child.FindComponent(type) ?? AddFor(child, type);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return MakeAsset(type, name);
            }
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (Serialization.IsList(type))
            {
                return (IList)Activator.CreateInstance(type);
            }
            if (!type.IsValueType && !type.IsAbstract && Serialization.IsSerializableObjectType(type))
            {
                return Serialization.NewInstance(type);
            }
            return null;
        }

        // A named asset from the host, else a blank one of that type.
        private static Object MakeAsset(Type type, string name)
        {
            Object asset = Engine.AssetProvider == null ? null : Engine.AssetProvider(type, name);
            if (asset != null || type.IsAbstract)
            {
                return asset;
            }
            asset = Serialization.NewInstance(type) as Object;
            if (asset != null)
            {
                asset.name = name;
            }
            return asset;
        }
    }
}
