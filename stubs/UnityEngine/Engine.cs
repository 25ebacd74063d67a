// Stand-in for the engine's player loop: the host's handle on the scene graph (roots, registries), the frame
// loop with the lifecycle messages found by reflection, coroutines, deferred Destroy, and the host's input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> _roots = new List<GameObject>();
        private static readonly List<Component> _components = new List<Component>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> _pendingDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly HashSet<GameObject> _keepOnLoad = new HashSet<GameObject>();
        private static readonly Dictionary<Type, Messages> _messages = new Dictionary<Type, Messages>();

        // Components added while LoadScene's build runs; their Awake waits until the build is over.
        private static List<Component> _deferred;
        private static int _pendingScene = -1;

        // The owner handed to the Component constructor by Construct.
        internal static GameObject ConstructingFor;

        public static bool QuitRequested { get; internal set; }

        public static List<Exception> Errors { get; } = new List<Exception>();

        // Host hook: the asset of that type and name (e.g. a TextAsset with its text), or null for a blank one.
        public static Func<Type, string, Object> AssetProvider { get; set; }

        // The project's component types that the scene never holds, since the game makes them at run time: a
        // serialized field of one of these types stays null (the host names them).
        public static HashSet<Type> RuntimeTypes { get; } = new HashSet<Type>();

        // Host hook for SceneManager.LoadScene(index): builds that scene's content (run inside LoadScene).
        public static Action<int> SceneBuilder { get; set; }

        public static IEnumerable<GameObject> Roots
        {
            get { return _roots.ToArray(); }
        }

        public static Vector3 MousePosition
        {
            get { return Input.mousePosition; }
            set { Input.mousePosition = value; }
        }

        public static void PressKey(KeyCode key)
        {
            Input.Press(key);
        }

        public static void SetKeyHeld(KeyCode key, bool held)
        {
            Input.Hold(key, held);
        }

        public static void PressMouse(int button)
        {
            Input.PressMouse(button);
        }

        // An axis value (e.g. "Mouse ScrollWheel") for the next frame only.
        public static void SetAxis(string axisName, float value)
        {
            Input.SetAxis(axisName, value);
        }

        public static void Reset()
        {
            foreach (Component c in _components)
            {
                c.IsDestroyed = true;
            }
            foreach (GameObject go in _roots.ToArray())
            {
                MarkDestroyed(go);
            }
            _roots.Clear();
            _components.Clear();
            _behaviours.Clear();
            _coroutines.Clear();
            _pendingDestroy.Clear();
            _keepOnLoad.Clear();
            _deferred = null;
            _pendingScene = -1;
            ConstructingFor = null;
            QuitRequested = false;
            Errors.Clear();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            QualitySettings.Reset();
            Cursor.lockState = CursorLockMode.None;
            AudioListener.pause = false;
            RenderTexture.active = null;
            Application.Reset();
            // Seeding with zero makes every run after Reset draw the same random sequence, whereas
            // the engine starts each run from a different seed.
            Random.InitState(0);
            UnityEngine.SceneManagement.SceneManager.Reset();
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.IsDestroyed = true;
            foreach (Component c in go.Components)
            {
                c.IsDestroyed = true;
            }
            foreach (Transform child in go.transform.Children)
            {
                MarkDestroyed(child.gameObject);
            }
        }

        // Destroys the roots not kept by DontDestroyOnLoad, then runs build; Awake (and OnEnable) of the
        // components added during build run after it, in the order they were added.
        public static void LoadScene(Action build)
        {
            foreach (GameObject go in _roots.ToArray())
            {
                if (!_keepOnLoad.Contains(go))
                {
                    DestroyNow(go);
                }
            }
            List<Component> deferred = new List<Component>();
            List<Component> outer = _deferred;
            _deferred = deferred;
            try
            {
                build();
            }
            finally
            {
                _deferred = outer;
                if (outer != null)
                {
                    outer.AddRange(deferred);
                }
            }
            if (outer == null)
            {
                foreach (Component c in deferred)
                {
                    Refresh(c);
                }
            }
        }

        // A placeholder root: it answers Find and GetComponent as the scene would (see Placeholders).
        public static GameObject CreateSceneObject(string name)
        {
            GameObject go = new GameObject(name);
            go.IsPlaceholder = true;
            return go;
        }

        public static T FindActive<T>() where T : Component
        {
            return (T)FindActive(typeof(T));
        }

        public static Component FindActive(Type type)
        {
            foreach (Component c in _components)
            {
                if (!c.IsDestroyed && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy
                    && (!(c is Behaviour b) || b.enabled))
                {
                    return c;
                }
            }
            return null;
        }

        internal static Component FindLive(Type type)
        {
            foreach (Component c in _components)
            {
                if (!c.IsDestroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        // One frame: time step, Start, Update, coroutines, LateUpdate, end-of-frame coroutines, deferred
        // Destroy, a requested scene load, input cleared.
        public static void Frame()
        {
            Time.Advance();
            _components.RemoveAll(c => c.IsDestroyed);
            _behaviours.RemoveAll(c => c.IsDestroyed);
            MonoBehaviour[] all = _behaviours.ToArray();
            foreach (MonoBehaviour b in all)
            {
                if (!b.Started && b.EnabledNotified && !b.IsDestroyed)
                {
                    b.Started = true;
                    Send(b, MessagesOf(b).Start);
                }
            }
            // Only what was running when the frame's updates began: a behaviour enabled by another's Update
            // gets its first Update in the next frame.
            all = _behaviours.Where(b => b.Started && b.EnabledNotified).ToArray();
            foreach (MonoBehaviour b in all)
            {
                if (b.EnabledNotified && !b.IsDestroyed)
                {
                    Send(b, MessagesOf(b).Update);
                }
            }
            StepCoroutines(false);
            foreach (MonoBehaviour b in all)
            {
                if (b.Started && b.EnabledNotified && !b.IsDestroyed)
                {
                    Send(b, MessagesOf(b).LateUpdate);
                }
            }
            StepCoroutines(true);
            // Destroys that are due run only after the end-of-frame coroutines, so code resumed by
            // WaitForEndOfFrame still sees objects destroyed earlier in the same frame; the engine
            // finishes those destroys before rendering, and so before such coroutines run.
            ProcessDestroys();
            if (_pendingScene >= 0)
            {
                int index = _pendingScene;
                _pendingScene = -1;
                LoadScene(() =>
                {
                    if (SceneBuilder != null)
                    {
                        SceneBuilder(index);
                    }
                });
            }
            Input.EndFrame();
        }

        internal static void RequestScene(int index)
        {
            _pendingScene = index;
        }

        // ---- scene graph bookkeeping ----

        internal static void AddRoot(GameObject go)
        {
            if (!_roots.Contains(go))
            {
                _roots.Add(go);
            }
        }

        internal static void RemoveRoot(GameObject go)
        {
            _roots.Remove(go);
        }

        internal static int RootIndex(GameObject go)
        {
            return _roots.IndexOf(go);
        }

        internal static void KeepOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (target is Component c)
            {
                go = c.gameObject;
            }
            if (go != null)
            {
                Transform t = go.transform;
                while (t.parent != null)
                {
                    t = t.parent;
                }
                _keepOnLoad.Add(t.gameObject);
            }
        }

        internal static Component Construct(GameObject owner, Type type)
        {
            GameObject previous = ConstructingFor;
            ConstructingFor = owner;
            try
            {
                return (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            finally
            {
                ConstructingFor = previous;
            }
        }

        internal static void Register(Component c)
        {
            _components.Add(c);
            if (c is MonoBehaviour b)
            {
                _behaviours.Add(b);
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                throw new ArgumentException("AddComponent needs a concrete component type: " + type);
            }
            if (go.IsDestroyed)
            {
                throw new InvalidOperationException("AddComponent on a destroyed GameObject");
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return go.transform;
            }
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.FindComponent(type) != null)
            {
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (rc.m_Type0 != null && go.FindComponent(rc.m_Type0) == null)
                {
                    AddComponent(go, rc.m_Type0);
                }
            }
            Component c = Construct(go, type);
            go.Components.Add(c);
            Register(c);
            if (!go.IsPlaceholder)
            {
                if (_deferred != null)
                {
                    _deferred.Add(c);
                }
                Refresh(c);
                return c;
            }
            // Components made to fill the fields get their Awake after this one, as in a scene load.
            List<Component> local = _deferred == null ? new List<Component>() : null;
            if (local != null)
            {
                _deferred = local;
            }
            try
            {
                _deferred.Add(c);
                Placeholders.FillFields(c);
            }
            finally
            {
                if (local != null)
                {
                    _deferred = null;
                }
            }
            if (local != null)
            {
                foreach (Component added in local)
                {
                    Refresh(added);
                }
            }
            return c;
        }

        internal static void AddedByInstantiate(List<KeyValuePair<Component, Component>> pairs)
        {
            if (_deferred != null)
            {
                foreach (KeyValuePair<Component, Component> pair in pairs)
                {
                    _deferred.Add(pair.Value);
                }
            }
        }

        // ---- lifecycle ----

        // Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object and enabled flag.
        internal static void Refresh(Component c)
        {
            if (c.IsDestroyed || !(c is MonoBehaviour b))
            {
                return;
            }
            bool active = b.gameObject.activeInHierarchy;
            if (!b.Awoken)
            {
                if (!active || _deferred != null)
                {
                    return;
                }
                b.Awoken = true;
                Send(b, MessagesOf(b).Awake);
                if (b.IsDestroyed)
                {
                    return;
                }
                active = b.gameObject.activeInHierarchy;
            }
            bool want = active && b.enabled;
            if (want != b.EnabledNotified)
            {
                b.EnabledNotified = want;
                if (!active)
                {
                    // Deactivating the object stops its coroutines; disabling the behaviour does not.
                    StopCoroutines(b);
                }
                Send(b, want ? MessagesOf(b).OnEnable : MessagesOf(b).OnDisable);
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.Components.ToArray())
            {
                Refresh(c);
            }
            foreach (Transform child in go.transform.Children.ToArray())
            {
                RefreshTree(child.gameObject);
            }
        }

        private sealed class Messages
        {
            public MethodInfo Awake;
            public MethodInfo OnEnable;
            public MethodInfo Start;
            public MethodInfo Update;
            public MethodInfo LateUpdate;
            public MethodInfo OnDisable;
            public MethodInfo OnDestroy;
        }

        private static Messages MessagesOf(MonoBehaviour b)
        {
            Type type = b.GetType();
            Messages m;
            if (!_messages.TryGetValue(type, out m))
            {
                m = new Messages
                {
                    Awake = FindMessage(type, "Awake"),
                    OnEnable = FindMessage(type, "OnEnable"),
                    Start = FindMessage(type, "Start"),
                    Update = FindMessage(type, "Update"),
                    LateUpdate = FindMessage(type, "LateUpdate"),
                    OnDisable = FindMessage(type, "OnDisable"),
                    OnDestroy = FindMessage(type, "OnDestroy"),
                };
                _messages[type] = m;
            }
            return m;
        }

        // The most derived parameterless instance method of that name, private ones and base classes included.
        private static MethodInfo FindMessage(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition)
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        private static void Send(MonoBehaviour b, MethodInfo m)
        {
            if (m == null)
            {
                return;
            }
            try
            {
                object result = m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
                // Any message whose method returns an IEnumerator is started as a coroutine, Awake
                // and Update included; the engine allows this only for some messages, such as
                // Start, and does not run Update as a coroutine.
                if (result is IEnumerator routine)
                {
                    StartCoroutine(b, routine);
                }
            }
            catch (Exception e)
            {
                ReportError(e);
            }
        }

        // As the engine does with an uncaught exception: log it with its stack and go on.
        internal static void ReportError(Exception e)
        {
            Errors.Add(e);
            Console.Error.WriteLine(e.ToString());
            Application.RaiseLog(e.GetType().Name + ": " + e.Message, e.StackTrace ?? "", LogType.Exception);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("StartCoroutine: routine is null");
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine);
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in _coroutines)
            {
                if (co.Owner == owner)
                {
                    co.Done = true;
                }
            }
            _coroutines.RemoveAll(co => co.Done);
        }

        private static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co.Done || co.AtEndOfFrame != endOfFrame || co.SteppedFrame == Time.frameCount && !endOfFrame)
                {
                    continue;
                }
                if (co.Owner.IsDestroyed)
                {
                    co.Done = true;
                    continue;
                }
                if (co.WaitingFor != null && !co.WaitingFor.Done)
                {
                    continue;
                }
                Step(co);
            }
            _coroutines.RemoveAll(co => co.Done);
        }

        // Runs the routine to its next yield and notes what it waits for.
        private static void Step(Coroutine co)
        {
            co.SteppedFrame = Time.frameCount;
            co.WaitingFor = null;
            co.AtEndOfFrame = false;
            while (co.Routines.Count > 0)
            {
                IEnumerator top = co.Routines.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    co.Done = true;
                    ReportError(e);
                    return;
                }
                if (!more)
                {
                    co.Routines.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.Routines.Push(nested);
                    continue;
                }
                // Any other yielded value, such as null, a null Coroutine or a timed wait like
                // WaitForSeconds, leaves both fields clear, so the routine resumes in the next
                // frame's pass after Update; the engine would hold a timed wait for its whole
                // duration.
                co.AtEndOfFrame = current is WaitForEndOfFrame;
                co.WaitingFor = current as Coroutine;
                return;
            }
            co.Done = true;
        }

        // ---- destroy ----

        internal static void DestroyLater(Object obj, float delay)
        {
            if ((object)obj == null || obj.IsDestroyed)
            {
                return;
            }
            _pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        private static void ProcessDestroys()
        {
            List<KeyValuePair<Object, float>> due = _pendingDestroy.FindAll(p => p.Value <= Time.time);
            _pendingDestroy.RemoveAll(p => p.Value <= Time.time);
            foreach (KeyValuePair<Object, float> p in due)
            {
                DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.IsDestroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    Unhook(b);
                    if (b.Awoken)
                    {
                        Send(b, MessagesOf(b).OnDestroy);
                    }
                }
                c.IsDestroyed = true;
                if (c.gameObject != null)
                {
                    c.gameObject.Components.Remove(c);
                }
            }
            else
            {
                obj.IsDestroyed = true;
            }
        }

        private static void Unhook(MonoBehaviour b)
        {
            StopCoroutines(b);
            if (b.EnabledNotified)
            {
                b.EnabledNotified = false;
                Send(b, MessagesOf(b).OnDisable);
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.Components.ToArray())
                {
                    if (c is MonoBehaviour b && !b.IsDestroyed)
                    {
                        Unhook(b);
                    }
                }
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.Components.ToArray())
                {
                    if (c is MonoBehaviour b && b.Awoken && !b.IsDestroyed)
                    {
                        Send(b, MessagesOf(b).OnDestroy);
                    }
                }
            }
            foreach (GameObject g in tree)
            {
                g.IsDestroyed = true;
                foreach (Component c in g.Components)
                {
                    c.IsDestroyed = true;
                }
            }
            go.transform.Detach();
            _keepOnLoad.Remove(go);
        }

        private static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.Children)
            {
                CollectTree(child.gameObject, tree);
            }
        }
    }
}
