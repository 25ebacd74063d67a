// Stand-in for the engine's attributes (SerializeField, HideInInspector, Header, ContextMenu, RequireComponent,
// DisallowMultipleComponent, ExecuteInEditMode) and the stand-in's own placeholder attributes.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public sealed class HideInInspector : Attribute
    {
    }

    public abstract class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }

    // AddComponent adds the named components first when they are missing.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    // AddComponent returns null when the object already has one.
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    // Stand-in only: the concrete component a placeholder adds when GetComponent asks for this abstract type.
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = false)]
    public sealed class PlaceholderDefaultAttribute : Attribute
    {
        public PlaceholderDefaultAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; }
    }

    // Stand-in only: a serialized field that the placeholder filling leaves alone.
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NoPlaceholderFill : Attribute
    {
    }
}
