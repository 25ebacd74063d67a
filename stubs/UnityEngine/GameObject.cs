// Stand-in for the engine's GameObject: a named node of the scene graph with an active flag, a RectTransform
// and a list of components. Placeholders (objects made for the scene) add a missing component on GetComponent.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();
        private readonly RectTransform _transform;
        private bool _activeSelf = true;

        // True for objects made by the engine in place of the scene's content (see Engine and Placeholders).
        internal bool IsPlaceholder;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            Engine.AddRoot(this);
            // Every object here gets a RectTransform as its transform, so casting transform to
            // RectTransform always works in this stub; in Unity a GameObject made with new has a
            // plain Transform.
            _transform = (RectTransform)Engine.Construct(this, typeof(RectTransform));
            _components.Add(_transform);
            Engine.Register(_transform);
        }

        public Transform transform
        {
            get { return _transform; }
        }

        internal RectTransform rectTransform
        {
            get { return _transform; }
        }

        internal List<Component> Components
        {
            get { return _components; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t.parent)
                {
                    if (!t.gameObject._activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value || IsDestroyed)
            {
                return;
            }
            _activeSelf = value;
            Engine.RefreshTree(this);
        }

        internal void SetActiveQuietly(bool value)
        {
            _activeSelf = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            T found = FindComponent<T>();
            // A placeholder that already holds a component of the game's own is taken as complete for the
            // game's types: code that asks an object which of its kinds it is must not make it all of them.
            if (found == null && IsPlaceholder && !IsDestroyed
                && (Serialization.IsStubType(typeof(T)) || !_components.Exists(c => !Serialization.IsStubType(c.GetType()))))
            {
                // Unity's GetComponent gives null when the object lacks the component; on a
                // placeholder this stub adds one and returns it instead.
                found = (T)(object)Placeholders.AddFor(this, typeof(T));
            }
            return found;
        }

        internal T FindComponent<T>()
        {
            foreach (Component c in _components)
            {
                if (c is T t && !c.IsDestroyed)
                {
                    return t;
                }
            }
            return default(T);
        }

        internal Component FindComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (type.IsInstanceOfType(c) && !c.IsDestroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in _components)
            {
                if (c is T t && !c.IsDestroyed)
                {
                    result.Add(t);
                }
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go._components)
            {
                if (c is T t && !c.IsDestroyed)
                {
                    result.Add(t);
                }
            }
            foreach (Transform child in go._transform.Children)
            {
                Collect(child.gameObject, includeInactive, result);
            }
        }
    }
}
