// Stand-in for the engine's UnityEngine.Events: UnityAction delegates and UnityEvent listener lists.
// Invoke calls the listeners in the order added and lets their exceptions through.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public enum UnityEventCallState
    {
        Off,
        EditorAndRuntime,
        RuntimeOnly
    }

    public abstract class UnityEventBase
    {
        private readonly List<Delegate> _listeners = new List<Delegate>();

        internal void Add(Delegate call)
        {
            _listeners.Add(call);
        }

        internal void Remove(Delegate call)
        {
            int i = _listeners.IndexOf(call);
            if (i >= 0)
            {
                _listeners.RemoveAt(i);
            }
        }

        // A copy, so that a listener may add or remove listeners while the event runs.
        internal Delegate[] Snapshot()
        {
            return _listeners.ToArray();
        }

        internal int ListenerCount
        {
            get { return _listeners.Count; }
        }

        // The scene's own wiring (persistent listeners) is not written, so an event has none of them.
        public int GetPersistentEventCount()
        {
            return 0;
        }

        public void SetPersistentListenerState(int index, UnityEventCallState state)
        {
            // Always throws in this stub, because it keeps no persistent listeners; the engine
            // instead sets the call state of the persistent listener at that index.
            throw new ArgumentOutOfRangeException(nameof(index));
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            Remove(call);
        }

        public void Invoke()
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction<T0, T1, T2> call)
        {
            Remove(call);
        }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
            }
        }
    }
}
