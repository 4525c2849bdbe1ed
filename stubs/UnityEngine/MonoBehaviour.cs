// Stand-in for the Unity engine (part): Behaviour, MonoBehaviour, coroutines, and the lifecycle machinery behind them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledSelf = true;
        public bool enabled
        {
            get => enabledSelf;
            set { if (enabledSelf == value) return; enabledSelf = value; if (this is MonoBehaviour m) Engine.EnabledChanged(m); }
        }
        public bool isActiveAndEnabled => enabledSelf && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, live;

        // Runs to the first yield at once; Unity refuses to start one on an inactive object.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            Engine.Coroutines.Add(c);
            Engine.Run(c);
            return c;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() { foreach (var c in Engine.Coroutines) if (c.owner == this) c.done = true; }

        public void Invoke(string methodName, float time) => Engine.Invokes.Add((this, methodName, Time.time + time));
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float until;
        internal bool done;
        internal int stepped = -1;
    }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float at)> Invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<(Object obj, float at)> PendingDestroys = new List<(Object, float)>();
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
            try
            {
                if (mi.Invoke(b, args) is IEnumerator e && b.gameObject.activeInHierarchy) b.StartCoroutine(e);
            }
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
            if (!m.destroyed && m.enabledSelf && !m.live && m.gameObject.activeInHierarchy) { m.live = true; Call(m, "OnEnable"); }
        }
        internal static void EnabledChanged(MonoBehaviour m)
        {
            if (m.enabledSelf && m.awoken && !m.live && m.gameObject.activeInHierarchy) { m.live = true; Call(m, "OnEnable"); }
            else if (!m.enabledSelf && m.live) { m.live = false; Call(m, "OnDisable"); }
        }

        internal static void DestroyNow(Object obj, bool callbacks)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                if (callbacks) Teardown(go);
                if (go.destroyed) return;
                var t = go.transform;
                if (t._parent != null) t._parent.children.Remove(t); else Roots.Remove(go);
                Mark(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform) return;
                if (callbacks && c is MonoBehaviour m)
                {
                    if (m.live) { m.live = false; Call(m, "OnDisable"); }
                    if (m.awoken) Call(m, "OnDestroy");
                }
                c.go.components.Remove(c);
                Forget(c);
            }
            else obj.destroyed = true;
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

        // Instantiate: copy the hierarchy; references into the copied hierarchy point at the copies.
        internal static Object Clone(Object original, Transform parent, bool stays)
        {
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) { var o = original.ShallowCopy(); o.destroyed = false; return o; }
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(src, map);
            copy.name = src.name + "(Clone)";
            foreach (var kv in map) if (kv.Key is Component c && !(c is Transform)) CopyFields(c, (Component)kv.Value, map);
            if (parent != null) { copy.transform.SetParent(parent, stays); copy.template = false; }
            else { copy.template = false; Roots.Add(copy); Changed(copy, false); }
            return original is GameObject ? copy : map[original];
        }
        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, true) { self = src.self };
            map[src] = go;
            map[src.transform] = go.transform;
            RectTransform a = (RectTransform)src.transform, b = (RectTransform)go.transform;
            b.localPosition = a.localPosition; b.localScale = a.localScale; b.localEulerAngles = a.localEulerAngles;
            b.sizeDelta = a.sizeDelta; b.pivot = a.pivot; b.anchorMin = a.anchorMin; b.anchorMax = a.anchorMax;
            foreach (var c in src.components.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                var n = c.GetType().Assembly == typeof(Engine).Assembly ? (Component)c.ShallowCopy() : (Component)Activator.CreateInstance(c.GetType(), true);
                if (n is MonoBehaviour m) { m.awoken = m.started = m.live = false; m.enabledSelf = ((Behaviour)c).enabledSelf; }
                go.Attach(n);
                map[c] = n;
            }
            foreach (var t in src.transform.children.ToArray())
            {
                var child = CopyTree(t.gameObject, map);
                child.template = false;
                child.transform._parent = go.transform;
                go.transform.children.Add(child.transform);
            }
            return go;
        }
        // Engine components: all fields were copied, re-point references. Game scripts: copy what Unity serializes.
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src.GetType().Assembly == typeof(Engine).Assembly)
            {
                for (var t = dst.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(dst) is Object o && map.TryGetValue(o, out var m)) f.SetValue(dst, m);
                dst.Cloned();
            }
            else CopySerialized(src, dst, src.GetType(), map, 0);
        }
        static void CopySerialized(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (var t = type; t != null && t.Assembly != typeof(Engine).Assembly && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serialized(f.FieldType))
                        f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }
        static bool Serialized(Type t) =>
            t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t) || t.IsArray
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            || (t.IsClass && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false));
        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case string _: return v;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case UnityEventBase e: return Activator.CreateInstance(e.GetType());
                case Array a:
                    var na = (Array)a.Clone();
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) nl.Add(CopyValue(x, map, depth));
                    return nl;
            }
            if (v.GetType().IsValueType || depth >= 10) return v;
            var n = Activator.CreateInstance(v.GetType(), true);
            CopySerialized(v, n, v.GetType(), map, depth + 1);
            return n;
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
                case Coroutine w when !w.done: return;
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
            foreach (var m in Behaviours.ToArray())
                if (!m.destroyed && m.started && m.isActiveAndEnabled && Has(m, "LateUpdate")) Call(m, "LateUpdate");
            var due = PendingDestroys.Where(p => p.at <= Time.time).ToList();
            PendingDestroys.RemoveAll(p => p.at <= Time.time);
            foreach (var p in due) DestroyNow(p.obj, true);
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
