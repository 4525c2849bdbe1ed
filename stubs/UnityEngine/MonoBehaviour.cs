// Stand-in for the Unity engine (part): Behaviour, MonoBehaviour, coroutines, and the lifecycle machinery behind them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        /// <summary>
        /// There is no enabled flag in this stub, so this only follows the object's active state,
        /// whereas Unity also requires the component itself to be enabled.
        /// </summary>
        public bool isActiveAndEnabled => go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, live;

        // Runs to the first yield at once; Unity refuses to start one on an inactive object.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("StartCoroutine on inactive object " + name);
                return null;
            }
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            Engine.Coroutines.Add(c);
            Engine.Run(c);
            return c;
        }
        public void StopAllCoroutines() { foreach (var c in Engine.Coroutines) if (c.owner == this) c.done = true; }

        public void Invoke(string methodName, float time) => Engine.Invokes.Add((this, methodName, Time.time + time));
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float until;
        internal bool done;
        internal int stepped = -1;
    }
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float at)> Invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<GameObject> PendingDestroys = new List<GameObject>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        // Unity finds its messages by name, at any access level, in the script class and its bases.
        static MethodInfo Method(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out var mi)) return mi;
            for (var t = type; mi == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                      .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argc);
            return methods[(type, name, argc)] = mi;
        }
        internal static bool Has(MonoBehaviour b, string name) => Method(b.GetType(), name, 0) != null;

        // An exception in a message is logged and the engine goes on, as in Unity.
        internal static void Call(MonoBehaviour b, string name, params object[] args)
        {
            var mi = Method(b.GetType(), name, args.Length);
            if (mi == null) return;
            try { mi.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Changed(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was == now) return;
            if (now) Activate(go); else Deactivate(go);
        }
        static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour m && !m.destroyed) Wake(m);
            }
            foreach (var t in go.transform.children.ToArray())
                if (t.gameObject.activeInHierarchy) Activate(t.gameObject);
        }
        static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour m)
                {
                    m.StopAllCoroutines();
                    if (m.live) { m.live = false; Call(m, "OnDisable"); }
                }
            foreach (var t in go.transform.children.ToArray())
                if (t.gameObject.activeSelf) Deactivate(t.gameObject);
        }
        internal static void Wake(MonoBehaviour m)
        {
            if (!m.awoken) { m.awoken = true; Call(m, "Awake"); }
            if (!m.destroyed && !m.live && m.gameObject.activeInHierarchy) { m.live = true; Call(m, "OnEnable"); }
        }

        internal static void DestroyNow(GameObject go, bool callbacks)
        {
            if (!go) return;
            if (callbacks) Teardown(go);
            if (go.destroyed) return;
            var t = go.transform;
            if (t._parent != null) t._parent.children.Remove(t); else Roots.Remove(go);
            Mark(go);
        }
        static void Teardown(GameObject go)
        {
            var ms = go.components.OfType<MonoBehaviour>().ToArray();
            foreach (var m in ms) if (m.live) { m.live = false; Call(m, "OnDisable"); }
            foreach (var m in ms) if (m.awoken && !m.destroyed) Call(m, "OnDestroy");
            foreach (var t in go.transform.children.ToArray()) Teardown(t.gameObject);
        }
        static void Mark(GameObject go)
        {
            go.destroyed = true;
            foreach (var c in go.components) Forget(c);
            foreach (var t in go.transform.children) Mark(t.gameObject);
        }
        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour m)
            {
                Behaviours.Remove(m);
                m.StopAllCoroutines();
                Invokes.RemoveAll(i => i.owner == m);
            }
        }

        // Instantiate: prefabs are blank (Resources.Load), so a copy is a new object of that name.
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name + "(Clone)");
            if (parent != null) copy.transform.SetParent(parent, false);
            return copy;
        }

        // Coroutines: run until the next yield; resume when what was yielded is over.
        internal static void Step(Coroutine c)
        {
            if (c.done) return;
            if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; return; }
            switch (c.wait)
            {
                case WaitForSeconds _ when Time.time < c.until: return;
                case AsyncOperation a when !a.isDone: return;
            }
            Run(c);
        }
        internal static void Run(Coroutine c)
        {
            c.stepped = Time.frameCount;
            c.wait = null;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                if (top.Current is IEnumerator inner) { c.stack.Push(inner); continue; }
                c.wait = top.Current;
                if (c.wait is WaitForSeconds s) c.until = Time.time + s.seconds;
                return;
            }
        }

        internal static void Frame()
        {
            foreach (var m in Behaviours.ToArray())
                if (!m.destroyed && !m.started && m.isActiveAndEnabled) { m.started = true; Call(m, "Start"); }
            foreach (var m in Behaviours.ToArray())
                if (!m.destroyed && m.started && m.isActiveAndEnabled && Has(m, "Update")) Call(m, "Update");
            foreach (var c in Coroutines.ToArray())
                if (c.stepped != Time.frameCount) Step(c);
            Coroutines.RemoveAll(c => c.done);
            foreach (var i in Invokes.ToArray())
                if (i.at <= Time.time && Invokes.Remove(i)) Call(i.owner, i.method);
            var due = PendingDestroys.ToList();
            PendingDestroys.Clear();
            foreach (var o in due) DestroyNow(o, true);
        }

        internal static void Clear()
        {
            foreach (var r in Roots.ToArray()) DestroyNow(r, false);
            Roots.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            PendingDestroys.Clear();
        }
    }
}
