// Stand-in for Unity's object model: Object (with Unity's null semantics), GameObject, Component, Behaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject.name : objectName; }
            set { if (this is Component c) c.gameObject.name = value; else objectName = value; }
        }

        public static void Destroy(Object obj) { EngineHost.DestroyLater(obj); }

        public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go)
                return (T)(Object)World.Clone(go, out _);
            if (original is Component c)
            {
                World.Clone(c.gameObject, out Dictionary<Object, Object> map);
                return (T)map[c];
            }
            Object copy = (Object)original.MemberwiseClone();
            return (T)copy;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            Transform t = copy is GameObject go ? go.transform : (copy as Component)?.transform;
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return copy;
        }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other)
        {
            if (other == null) return destroyed;
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        internal bool scene;  // made by the engine: missing children and components are supplied blank
        internal bool asset;  // a cached prefab: never in the world, never runs callbacks
        readonly Transform trans;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false, false) { }

        internal GameObject(string name, bool scene, bool asset)
        {
            this.name = name;
            this.scene = scene;
            this.asset = asset;
            trans = new Transform();
            World.Attach(this, trans);
            if (!asset) EngineHost.objects.Add(this);
        }

        public Transform transform { get { return trans; } }

        public bool activeSelf { get { return activeFlag; } }

        // Active itself and all its parents, and part of the world (not a prefab asset).
        internal bool activeInHierarchy
        {
            get
            {
                if (!activeFlag || destroyed) return false;
                Transform p = trans.parent;
                return p == null ? !asset : p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            activeFlag = value;
            EngineHost.SyncTree(this);
        }

        // Scene objects are searched (active ones first for a bare name) and made when missing.
        public static GameObject Find(string name) { return World.FindObject(name); }

        public T AddComponent<T>() where T : Component { return (T)World.Add(this, typeof(T)); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            bool addable = typeof(Component).IsAssignableFrom(type) && !type.IsAbstract;
            return scene && !destroyed && addable ? World.Add(this, type) : null;
        }

        public T[] GetComponents<T>() { return World.Search<T>(this, false, false).ToArray(); }

        public T GetComponentInChildren<T>()
        {
            List<T> found = World.Search<T>(this, true, true);
            return found.Count > 0 ? found[0] : default(T);
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        internal int order;  // creation order, for Update and callback order

        public GameObject gameObject { get { return owner; } }

        public Transform transform { get { return owner.transform; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }

        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }

        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }

        public T[] GetComponentsInChildren<T>() { return World.Search<T>(owner, true, false).ToArray(); }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        internal bool awoken, live, started;  // Awake ran; OnEnable ran (no OnDisable since); Start ran

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                EngineHost.Sync(this);
            }
        }
    }
}
