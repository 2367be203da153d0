// Stand-in for Unity's player loop: lifecycle messages, frames, coroutines, destruction, cloning, and the host-facing EngineHost.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        internal static readonly AutoResetEvent postedSignal = new AutoResetEvent(false);
        internal static int busy, generation;
        internal static bool building;
        internal static Action sceneBuilder;
        internal static int sceneToLoad = -1;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static IEnumerable<GameObject> Tree(GameObject root, bool activeOnly = false)
        {
            yield return root;
            foreach (var child in root.transform.children.ToList())
                if (!activeOnly || child.gameObject.activeSelf)
                    foreach (var g in Tree(child.gameObject, activeOnly)) yield return g;
        }

        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            // Only a method with no parameters is found, so a message declared with one, such as
            // OnApplicationPause(bool), is never sent here, unlike Unity.
            for (var t = type; m == null && t != null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }

        internal static void Send(Component c, string message)
        {
            var m = Find(c.GetType(), message);
            if (m != null) Run(() => m.Invoke(c, null));
        }

        internal static void Run(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                EngineHost.Exceptions.Add(e);
                Debug.LogError(e);
            }
        }

        internal static void Wake(Component c)
        {
            if (!(c is Behaviour b) || c.destroyed) return;
            if (!b.awake) { b.awake = true; Send(b, "Awake"); }
            if (b.enabled && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        internal static void Activate(GameObject root, bool active)
        {
            foreach (var go in Tree(root, true).ToList())
                foreach (var c in go.components.ToList())
                {
                    if (active && go.activeInHierarchy) Wake(c);
                    else if (!active && c is Behaviour b && b.awake && b.enabled) Send(b, "OnDisable");
                }
            if (!active) coroutines.RemoveAll(c => !c.owner.gameObject.activeInHierarchy);
        }

        internal static bool Step(Coroutine c)
        {
            bool more = false;
            Run(() => more = c.routine.MoveNext());
            c.frame = Time.frameCount;
            return more;
        }

        internal static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            Input.keysDown.Clear();
            Input.keysDown.UnionWith(Input.keysPressed);
            Input.keysPressed.Clear();
            while (posted.TryDequeue(out var action)) Run(action);
            var live = components.OfType<Behaviour>().ToList();
            foreach (var b in live.Where(b => !b.started && b.isActiveAndEnabled && !b.destroyed)) { b.started = true; Send(b, "Start"); }
            // Only Start and Update are sent each frame; LateUpdate, FixedUpdate and OnGUI, which
            // Unity also calls, never run in this loop.
            foreach (var b in live.Where(b => b.started && b.isActiveAndEnabled && !b.destroyed)) Send(b, "Update");
            foreach (var c in coroutines.ToList())
            {
                // Any yielded value except an unfinished WWW resumes the coroutine on the next
                // frame, so a yielded WaitForSeconds or WaitForEndOfFrame does not wait as it does
                // in Unity.
                if (c.frame == Time.frameCount || !coroutines.Contains(c) || c.routine.Current is WWW w && !w.isDone) continue;
                if (!Step(c)) coroutines.Remove(c);
            }
            Run(() => DG.Tweening.DOTween.Tick(deltaTime));
            DestroyPending();
            if (sceneToLoad >= 0) LoadScene();
        }

        internal static void DestroyPending()
        {
            while (pendingDestroy.Count > 0)
            {
                var o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                if (o.destroyed) continue;
                if (o is Transform t) o = t.gameObject;
                if (o is GameObject go)
                {
                    foreach (var g in Tree(go).Reverse().ToList()) DestroyObject(g);
                    go.transform.parent?.children.Remove(go.transform);
                }
                else if (o is Component c) DestroyComponent(c);
                else o.destroyed = true;
            }
        }

        static void DestroyObject(GameObject go)
        {
            foreach (var c in go.components.ToList()) DestroyComponent(c);
            go.destroyed = true;
            objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b && b.awake)
            {
                if (b.enabled && c.gameObject.activeInHierarchy) Send(b, "OnDisable");
                Send(b, "OnDestroy");
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
            components.Remove(c);
            coroutines.RemoveAll(r => r.owner == c);
        }

        static void LoadScene()
        {
            sceneToLoad = -1;
            foreach (var go in objects.Where(g => g.transform.parent == null && !g.dontDestroy).ToList()) Object.Destroy(go);
            DestroyPending();
            Run(sceneBuilder);
        }

        /// <summary>
        /// Copies a tree with its public and [SerializeField] fields; references into the tree,
        /// and listeners whose target is in it, point at the copies.
        /// </summary>
        internal static Object Clone(Object original)
        {
            // Anything that is neither a GameObject nor a Component throws InvalidCastException
            // here, while Unity's Instantiate copies any Object, such as a Material.
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            building = true;
            GameObject copy = null;
            try
            {
                copy = CopyTree(source, null, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map.Where(p => p.Key is Component).ToList()) CopyFields(pair.Key, pair.Value, map);
            }
            finally { building = false; }
            if (copy.activeInHierarchy) Activate(copy, true);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.SetParent(parent);
            CopyFields(source, copy, map);
            foreach (var c in source.components.Skip(1)) map[c] = copy.AddComponent(c.GetType());
            foreach (var child in source.transform.children) CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            // Copies every public or [SerializeField] field whatever its type, so a Dictionary or
            // another type Unity does not serialize is shared with the original here, where
            // Unity's copy keeps its own initial value.
            for (var t = from.GetType(); t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        f.SetValue(to, Map(f.GetValue(from), map));
        }

        static object Map(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out var copy) ? copy : o;
                case UnityEventBase e: return e.Copy(d => d.Target is Object t && map.TryGetValue(t, out var c) ? Delegate.CreateDelegate(d.GetType(), c, d.Method) : d);
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(Map(a.GetValue(i), map), i);
                    return array;
                case IList l when value.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in l) list.Add(Map(item, map));
                    return list;
                // Other values, including instances of plain serializable classes, are shared with
                // the original here, where Unity's Instantiate gives the copy its own instances.
                default: return value;
            }
        }
    }

    /// <summary>
    /// What the host (example/ and tests) does in Unity's place: registers the scene builder and
    /// assets, runs frames, presses keys, moves the pointer, resets between runs.
    /// </summary>
    public static class EngineHost
    {
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static bool QuitRequested { get; internal set; }

        /// <summary>True while background work (a request) will post something to the main loop.</summary>
        public static bool Busy { get { return Engine.busy > 0 || !Engine.posted.IsEmpty; } }

        public static void WaitForBackground(int milliseconds)
        {
            if (Engine.posted.IsEmpty) Engine.postedSignal.WaitOne(milliseconds);
        }

        /// <summary>Registers the builder that LoadScene runs, and builds the first scene.</summary>
        public static void LoadFirstScene(Action builder)
        {
            Engine.sceneBuilder = builder;
            Engine.Run(builder);
        }

        public static void Register(string path, Object asset) { Engine.assets[path] = asset; }
        public static void Frame(float deltaTime) { Engine.Frame(deltaTime); }
        public static void PressKey(KeyCode key) { Input.keysPressed.Add(key); }
        public static void SetPointer(Vector3 position) { Input.mousePosition = position; }

        /// <summary>Calls a message such as OnMouseDown on each component of the object.</summary>
        public static void SendMessage(GameObject go, string message)
        {
            foreach (var c in go.components.ToList()) Engine.Send(c, message);
        }

        public static void Reset()
        {
            foreach (var go in Engine.objects.Where(g => g.transform.parent == null).ToList()) Object.Destroy(go);
            Engine.DestroyPending();
            Engine.objects.Clear();
            Engine.components.Clear();
            Engine.coroutines.Clear();
            Engine.assets.Clear();
            while (Engine.posted.TryDequeue(out _)) { }
            Engine.sceneToLoad = -1;
            Engine.generation++;
            Time.time = 0;
            QuitRequested = false;
            Exceptions.Clear();
            PlayerPrefs.values = null;
            DG.Tweening.DOTween.KillAll();
            Vuforia.StateManager.Reset();
        }

        /// <summary>Runs the action on the main loop in the next frame, unless the host reset in between.</summary>
        internal static void Post(Action action)
        {
            int generation = Engine.generation;
            Engine.posted.Enqueue(() => { if (generation == Engine.generation) action(); });
            Engine.postedSignal.Set();
        }
    }
}
