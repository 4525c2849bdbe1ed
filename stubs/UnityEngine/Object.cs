// Stand-in for the Unity engine (part): Object, GameObject, Component, Resources.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        internal bool destroyed;
        public virtual string name { get => _name; set => _name = value; }
        public override string ToString() => name + " (" + GetType().Name + ")";

        static bool IsNull(Object o) => (object)o == null || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object x ? this == x : o == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();

        // Unity destroys at the end of the frame.
        public static void Destroy(GameObject obj) { if (obj) Engine.PendingDestroys.Add(obj); }
        /// <summary>
        /// Runs OnDisable and OnDestroy before returning, and Unity also destroys at once here, but
        /// it accepts any Object, including components and assets, where this stub takes only a
        /// GameObject.
        /// </summary>
        public static void DestroyImmediate(GameObject obj) => Engine.DestroyNow(obj, true);
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.keep = true;
        }

        public static GameObject Instantiate(GameObject original, Transform parent) => Engine.Clone(original, parent);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool self = true, keep, template;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name) : this(name, false) { }
        // A template (a prefab from Resources) is out of the world: no lifecycle.
        internal GameObject(string name, bool template)
        {
            this.name = name;
            this.template = template;
            transform = new RectTransform();
            Attach(transform);
            if (!template) Engine.Roots.Add(this);
        }

        public bool activeSelf => self;
        public bool activeInHierarchy => !destroyed && self && (transform._parent != null ? transform._parent.gameObject.activeInHierarchy : !template);
        public void SetActive(bool value)
        {
            if (self == value) return;
            bool was = activeInHierarchy;
            self = value;
            Engine.Changed(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (Get(r.type) == null) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour m && activeInHierarchy) Engine.Wake(m);
            return c;
        }
        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour m) Engine.Behaviours.Add(m);
        }
        internal Component Get(Type t) => components.FirstOrDefault(c => !c.destroyed && t.IsInstanceOfType(c));

        // A missing component is a blank placeholder, added on first lookup.
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        /// <summary>
        /// Unity returns null when no component of the type is attached, where this stub adds one.
        /// </summary>
        public Component GetComponent(Type t)
        {
            var c = Get(t);
            if (c == null && !t.IsAbstract && !t.IsInterface && typeof(Component).IsAssignableFrom(t)) c = AddComponent(t);
            return c;
        }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        // Finds an active object by name; a missing one is created (active, at the root).
        public static GameObject Find(string name)
        {
            // Unity returns null when no active object has the name, where this stub creates one.
            foreach (var r in Engine.Roots)
            {
                var t = r.transform.Search(name);
                if (t != null) return t.gameObject;
            }
            return new GameObject(name);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
    }

    public static class Resources
    {
        static readonly Dictionary<(Type, string), Object> cache = new Dictionary<(Type, string), Object>();
        internal static void Clear() => cache.Clear();

        // Content is not written: a blank prefab or asset named after the path's last part, the same one each time.
        public static T Load<T>(string path) where T : Object
        {
            if (!cache.TryGetValue((typeof(T), path), out var o))
            {
                string n = path.Substring(path.LastIndexOf('/') + 1);
                o = typeof(T) == typeof(GameObject) ? new GameObject(n, true) : (Object)Activator.CreateInstance(typeof(T), true);
                o.name = n;
                cache[(typeof(T), path)] = o;
            }
            return (T)o;
        }
        /// <summary>
        /// Completes at once and unloads nothing, whereas Unity frees unreferenced assets over
        /// later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
    }
}
