// Stand-in for Unity's Object/GameObject/Component/MonoBehaviour model (UnityEngine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type t) { m_Type0 = t; }
    }

    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        string objName;
        internal bool destroyed;
        public virtual string name { get => objName; set => objName = value; }
        public int GetInstanceID() => id;
        public override int GetHashCode() => id;
        public override bool Equals(object o) => o is Object u ? this == u : (o == null && destroyed);

        static bool IsNull(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            if ((object)a == null || (object)b == null) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { if (!IsNull(obj)) obj.DestroySelf(); }
        internal virtual void DestroySelf() => destroyed = true;

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool selfActive = true;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.Attach(this);
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf => selfActive;
        public bool activeInHierarchy => !destroyed && selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (destroyed || selfActive == value) return;
            bool was = activeInHierarchy;
            selfActive = value;
            if (was != activeInHierarchy) HierarchyChanged(!was);
        }

        // Sends Awake/OnEnable (on activation) or OnDisable (on deactivation) down the hierarchy.
        internal void HierarchyChanged(bool nowActive)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb) { if (nowActive) mb.Activate(); else mb.Deactivate(); }
            if (!nowActive) Engine.StopAll(this);
            foreach (var child in transform.children.ToArray())
                if (child.gameObject.selfActive && !child.gameObject.destroyed) child.gameObject.HierarchyChanged(nowActive);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            if (c is MonoBehaviour mb) { Engine.behaviours.Add(mb); if (activeInHierarchy) mb.Activate(); }
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type t) => components.FirstOrDefault(c => t.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            Collect(this, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> list)
        {
            if (!go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (var ch in go.transform.children) Collect(ch.gameObject, list);
        }

        /// <summary>
        /// A method name that no component implements is silently ignored here, whereas Unity's
        /// default SendMessage logs an error for a missing receiver; like Unity, nothing is sent to
        /// an inactive object.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy) return;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Messages.Send(mb, methodName, value);
        }

        public static GameObject Find(string name)
        {
            foreach (var g in Engine.objects.ToArray())
                if (g.activeInHierarchy && (g.name == name || (name.Contains('/') && Path(g).EndsWith(name.TrimStart('/'))))) return g;
            return null;
        }
        static string Path(GameObject g) => g.transform.parent == null ? g.name : Path(g.transform.parent.gameObject) + "/" + g.name;

        internal override void DestroySelf()
        {
            if (activeInHierarchy) { selfActive = false; HierarchyChanged(false); }
            foreach (var ch in transform.children.ToArray()) ch.gameObject.DestroySelf();
            foreach (var c in components.ToArray()) { if (c is MonoBehaviour mb) { if (mb.awoken) Messages.Call(mb, "OnDestroy"); Engine.behaviours.Remove(mb); } c.destroyed = true; }
            Engine.StopAll(this);
            transform.SetParent(null, false);
            Engine.objects.Remove(this);
            base.DestroySelf();
        }
    }

    public class Component : Object
    {
        GameObject go;
        internal void Attach(GameObject g) => go = g;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go?.name; set { if (go != null) go.name = value; } }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        internal override void DestroySelf()
        {
            // Destroying a Transform destroys its whole GameObject in this stub, while Unity
            // refuses to destroy a Transform and logs an error instead.
            if (this is Transform) { go.DestroySelf(); return; }
            if (this is MonoBehaviour mb) { mb.Deactivate(); if (mb.awoken) Messages.Call(mb, "OnDestroy"); Engine.StopAll(mb); }
            go.components.Remove(this);
            if (this is MonoBehaviour b) Engine.behaviours.Remove(b);
            base.DestroySelf();
        }
    }

    public class Behaviour : Component
    {
        bool on = true;
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (!(this is MonoBehaviour mb) || gameObject == null) return;
                if (value) mb.Activate();
                else if (mb.enableSent) { mb.enableSent = false; Messages.Call(mb, "OnDisable"); }
            }
        }
        public bool isActiveAndEnabled => on && !destroyed && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enableSent;

        internal void Activate()
        {
            if (destroyed || !gameObject.activeInHierarchy) return;
            if (!awoken) { awoken = true; Messages.Call(this, "Awake"); }
            if (enabled && !enableSent && !destroyed && gameObject.activeInHierarchy) { enableSent = true; Messages.Call(this, "OnEnable"); }
        }
        internal void Deactivate()
        {
            if (enableSent) { enableSent = false; Messages.Call(this, "OnDisable"); }
        }

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.Start(this, routine);
        public Coroutine StartCoroutine(string methodName) => Engine.Start(this, Messages.Invoke(this, methodName, null) as IEnumerator);
        public void StopCoroutine(IEnumerator routine) => Engine.Stop(c => c.owner == this && c.root == routine);
        public void Invoke(string methodName, float time) => Engine.Schedule(this, time, () => Messages.Send(this, methodName, null));
    }

    // Finds Unity messages by name (private ones too, most-derived first) and calls them.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(F).Where(x => x.Name == name && x.GetParameters().Length <= 1)
                     .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return cache[(type, name)] = m;
        }
        internal static object Invoke(MonoBehaviour mb, string name, object arg)
        {
            var m = Find(mb.GetType(), name);
            if (m == null) return null;
            var ps = m.GetParameters();
            try { return m.Invoke(mb, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) }); }
            catch (TargetInvocationException e) { Engine.Error(e.InnerException ?? e); return null; }
        }
        // Lifecycle messages: parameterless methods only.
        internal static void Call(MonoBehaviour mb, string name)
        {
            var m = Find(mb.GetType(), name);
            if (m == null || m.GetParameters().Length != 0) return;
            var r = Invoke(mb, name, null);
            if (r is IEnumerator co && name == "Start") mb.StartCoroutine(co);
        }
        internal static void Send(MonoBehaviour mb, string name, object arg) => Invoke(mb, name, arg);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentT;
        Vector3 lpos, lscale = Vector3.one;
        Quaternion lrot = Quaternion.identity;
        Vector3? eulerHint;

        public Vector3 localPosition { get => lpos; set => lpos = value; }
        public Vector3 localScale { get => lscale; set => lscale = value; }
        public Quaternion localRotation { get => lrot; set { lrot = value; eulerHint = null; } }
        public Vector3 localEulerAngles
        {
            get => eulerHint ?? lrot.eulerAngles;
            set { lrot = Quaternion.Euler(value); eulerHint = value; }
        }
        public Transform parent => parentT;
        public Transform root => parentT == null ? this : parentT.root;
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentT) if (t == p) return true; return false; }

        public Vector3 position
        {
            get => parentT == null ? lpos : parentT.TransformPoint(lpos);
            set => lpos = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? lrot : parentT.rotation * lrot;
            set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 lossyScale => parentT == null ? lscale : Vector3.Scale(parentT.lossyScale, lscale);

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = lpos + lrot * Vector3.Scale(lscale, p);
            return parentT == null ? v : parentT.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 w)
        {
            var v = Quaternion.Inverse(lrot) * ((parentT == null ? w : parentT.InverseTransformPoint(w)) - lpos);
            return new Vector3(Div(v.x, lscale.x), Div(v.y, lscale.y), Div(v.z, lscale.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this || (p != null && p.IsChildOf(this))) return;
            if (ReferenceEquals(p, parentT)) return;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            bool was = gameObject.activeInHierarchy;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                lscale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            if (was != gameObject.activeInHierarchy) gameObject.HierarchyChanged(!was);
        }
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
    }
}
