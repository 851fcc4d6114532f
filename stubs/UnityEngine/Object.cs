// Stands in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour.
// Lifecycle (Awake/OnEnable/Start/Update/OnDisable/OnDestroy) is driven by EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        string _name = "";
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        // Unity's rule: a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object x ? this == x : o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Gives the short class name in parentheses, where Unity prints the full type name, for
        /// example "Player (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj) { EngineHost.Destroy(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!(go is null)) go.transform.root.gameObject.dontDestroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (GameObject go in EngineHost.ActiveObjects())
            {
                if (go is T g) list.Add(g);
                foreach (Component c in go.comps) if (c is T t) list.Add(t);
            }
            return list.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, live;   // Awake called; OnEnable called and not yet OnDisable

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        /// <summary>
        /// Compares strings only, so an undefined tag simply gives false; Unity reports an error
        /// for a tag that is not defined in the project's tag list.
        /// </summary>
        public bool CompareTag(string t) { return go.tag == t; }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type t) { return go.GetComponent(t); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage(methodName, value, options); }
        public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, null, options); }

        internal virtual bool IsEnabled { get { return true; } }
        internal virtual void EngineAwake() { }
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
        internal virtual void EngineDestroy() { }

        // Brings Awake/OnEnable/OnDisable in line with the object's active and enabled state.
        internal void SyncState()
        {
            if (destroyed) return;
            if (!go.activeInHierarchy)
            {
                if (live) { live = false; EngineDisable(); }
                if (this is MonoBehaviour mb) mb.StopAllCoroutines();
                return;
            }
            if (!awoken)
            {
                awoken = true;
                EngineAwake();
                if (destroyed || !go.activeInHierarchy) return;
            }
            if (IsEnabled && !live) { live = true; EngineEnable(); }
            else if (!IsEnabled && live) { live = false; EngineDisable(); }
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set { if (_enabled == value) return; _enabled = value; if (go != null && (awoken || go.activeInHierarchy)) SyncState(); }
        }
        public bool isActiveAndEnabled { get { return _enabled && go.activeInHierarchy; } }
        internal override bool IsEnabled { get { return _enabled; } }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool activeSelfValue = true, isAsset, dontDestroy, dying;
        Transform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            _transform = new Transform();
            _transform.go = this;
            comps.Add(_transform);
            if (!asset) EngineHost.roots.Add(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Accepts any string, while Unity raises an error when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool CompareTag(string t) { return tag == t; }

        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelfValue || dying || isAsset || destroyed) return false;
                Transform p = _transform.parentValue;
                return p is null || p.go.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value || destroyed) return;
            activeSelfValue = value;
            EngineHost.RefreshTree(this);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type t)
        {
            foreach (Component c in comps) if (t.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject g, bool inactive, List<T> list)
        {
            if (!inactive && !g.activeInHierarchy) return;
            foreach (Component c in g.comps) if (c is T x && !c.destroyed) list.Add(x);
            foreach (Transform ch in g._transform.children) Collect(ch.go, inactive, list);
        }
        public T GetComponentInParent<T>()
        {
            // Walks every ancestor whether active or not; Unity's GetComponentInParent returns
            // components only from active GameObjects unless asked to include inactive ones.
            for (Transform t = _transform; !(t is null); t = t.parentValue)
            {
                T c = t.go.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type t)
        {
            Component c = AttachNew(t);
            if (activeInHierarchy) c.SyncState();
            return c;
        }
        internal Component AttachNew(Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            c.go = this;
            comps.Add(c);
            return c;
        }

        // Calls the named method (public or not, 0 or 1 parameter) on every MonoBehaviour of this active object.
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool found = false;
            if (activeInHierarchy)
                foreach (Component c in comps.ToArray())
                {
                    if (!(c is MonoBehaviour) || c.destroyed) continue;
                    MethodInfo m = Callbacks.FindMessage(c.GetType(), methodName, value);
                    if (m == null) continue;
                    found = true;
                    Callbacks.Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
                }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
        }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        // Finds an active object by name, or by a "a/b/c" path.
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in EngineHost.ActiveObjects())
            {
                if (go.name != parts[0] || (name.StartsWith("/") && !(go._transform.parentValue is null))) continue;
                Transform t = go._transform;
                for (int i = 1; i < parts.Length && !(t is null); i++) t = t.FindActive(parts[i]);
                if (!(t is null)) return t.go;
            }
            return null;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal override void EngineAwake() { Callbacks.Invoke(this, "Awake"); }
        internal override void EngineEnable() { Callbacks.Invoke(this, "OnEnable"); }
        internal override void EngineDisable() { Callbacks.Invoke(this, "OnDisable"); }
        internal override void EngineDestroy() { Callbacks.Invoke(this, "OnDestroy"); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo m = Callbacks.FindMessage(GetType(), methodName, value);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = (IEnumerator)Callbacks.Call(this, m, m.GetParameters().Length == 0 ? null : new[] { value });
            return routine == null ? null : Coroutines.Start(this, routine, methodName);
        }
        public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => c.root == routine); }
        public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.methodName == methodName); }
        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => c == routine); }
        public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }
    }

    // Finds Unity callbacks by name: public or not, declared on the concrete class or inherited (most-derived wins).
    internal static class Callbacks
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo x in t.GetMethods(Flags))
                    if (x.Name == name && x.GetParameters().Length == 0 && !x.IsGenericMethod) { m = x; break; }
            cache[(type, name)] = m;
            return m;
        }

        internal static MethodInfo FindMessage(Type type, string name, object value)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo none = null;
                foreach (MethodInfo x in t.GetMethods(Flags))
                {
                    if (x.Name != name || x.IsGenericMethod) continue;
                    ParameterInfo[] ps = x.GetParameters();
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) return x;
                    if (ps.Length == 0) none = x;
                }
                if (none != null) return none;
            }
            return null;
        }

        internal static void Invoke(Component target, string name)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return;
            object r = Call(target, m, null);
            // Starts a coroutine for any callback that returns an IEnumerator, Awake included;
            // Unity lets Start run as a coroutine but not Awake.
            if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);   // IEnumerator Start()
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }
    }
}
