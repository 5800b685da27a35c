// Stand-in for Unity's scene internals: adding components, the blank world, serialized fields and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class World
    {
        static int nextOrder;
        static readonly List<Component> unfilled = new List<Component>();  // added while building, filled after bindings
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static void Attach(GameObject go, Component c)
        {
            c.owner = go;
            c.order = ++nextOrder;
            go.components.Add(c);
            if (c is Behaviour b && !go.asset)
            {
                EngineHost.behaviours.Add(b);
                if (EngineHost.building > 0) EngineHost.deferred.Add(b);
            }
        }

        // AddComponent: on a scene object null serialized fields are filled, then Awake/OnEnable run if active.
        internal static Component Add(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            if (go.scene)
            {
                if (EngineHost.building > 0) unfilled.Add(c);
                else Fill(c);
            }
            if (c is Behaviour b) EngineHost.Sync(b);
            return c;
        }

        internal static void FillPending()
        {
            while (unfilled.Count > 0)
            {
                Component c = unfilled[0];
                unfilled.RemoveAt(0);
                Fill(c);
            }
        }

        // Fills null serialized fields as Unity's serializer would; object fields get the child named like the field.
        static void Fill(Component c)
        {
            int depth = 0;
            for (Transform t = c.transform; t != null; t = t.parent) depth++;
            if (depth > 32) return;  // a type that holds its own type would otherwise nest forever
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                if (f.GetValue(c) != null) continue;
                object v = BlankValue(f.FieldType, c.transform, f.Name);
                if (v != null) f.SetValue(c, v);
            }
        }

        static object BlankValue(Type t, Transform owner, string fieldName)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (IsList(t)) return Activator.CreateInstance(t);
            // Unity leaves a new component's GameObject and component references null. Here they
            // point at the child named like the field, which is created blank when it is missing.
            // A component field stays null when GetComponent finds no such component on that
            // child.
            if (t == typeof(GameObject)) return owner.Find(fieldName).gameObject;
            if (typeof(Component).IsAssignableFrom(t)) return owner.Find(fieldName).gameObject.GetComponent(t);
            return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) ? New(t) : null;
        }

        // Made with the parameterless constructor if there is one, else left uninitialized (as Unity's serializer does).
        internal static object New(Type t)
        {
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        // Public or [SerializeField] instance fields, not [NonSerialized], readonly or const, of a type Unity serializes; most-derived first.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false)
                        && !f.IsInitOnly && !f.IsLiteral && Serializable(f.FieldType))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        // Values, strings, engine objects, the project's [Serializable] classes, and arrays/Lists of those (no delegates, dictionaries, interfaces).
        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (IsList(t)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            return t.IsClass && !t.IsGenericType && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        // Transform.Find: walks a '/' path; with create, missing objects are made blank (active) along it.
        internal static Transform Find(Transform from, string path, bool create)
        {
            Transform t = from;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (next == null)
                {
                    if (!create) return null;
                    next = NewChild(t, part);
                }
                t = next;
            }
            return t;
        }

        internal static Transform NewChild(Transform parent, string name)
        {
            GameObject go = new GameObject(name, true, parent.gameObject.asset);
            go.transform.SetParentRaw(parent);
            return go.transform;
        }

        // GameObject.Find: a '/' path walks from the root of that name; a bare name searches active objects first.
        internal static GameObject FindObject(string path)
        {
            string trimmed = path.TrimStart('/');
            int slash = trimmed.IndexOf('/');
            if (slash < 0)
                return EngineHost.objects.FirstOrDefault(o => o.name == trimmed && o.activeInHierarchy)
                    ?? new GameObject(trimmed, true, false);
            return Find(Root(trimmed.Substring(0, slash)).transform, trimmed.Substring(slash + 1), true).gameObject;
        }

        // The root object of that name, made blank when there is none.
        internal static GameObject Root(string name)
        {
            return EngineHost.objects.FirstOrDefault(o => o.name == name && o.transform.parent == null) ?? new GameObject(name, true, false);
        }

        // GetComponents / GetComponent(s)InChildren: search only; children variants skip inactive objects, as Unity does.
        internal static List<T> Search<T>(GameObject go, bool children, bool firstOnly)
        {
            List<T> found = new List<T>();
            Collect(go, children, firstOnly, found);
            return found;
        }

        static void Collect<T>(GameObject go, bool children, bool firstOnly, List<T> found)
        {
            if (children && !ActiveChain(go)) return;
            foreach (Component c in go.components)
            {
                if (!(c is T match)) continue;
                found.Add(match);
                if (firstOnly) return;
            }
            if (!children) return;
            foreach (Transform child in go.transform.children)
            {
                if (firstOnly && found.Count > 0) return;
                Collect(child.gameObject, true, firstOnly, found);
            }
        }

        static bool ActiveChain(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (!t.gameObject.activeFlag) return false;
            return true;
        }

        // The behaviours of go and its descendants, in creation order.
        internal static List<Behaviour> BehavioursUnder(GameObject go)
        {
            List<Behaviour> list = new List<Behaviour>();
            AddBehaviours(go, list);
            list.Sort((a, b) => a.order.CompareTo(b.order));
            return list;
        }

        static void AddBehaviours(GameObject go, List<Behaviour> list)
        {
            list.AddRange(go.components.OfType<Behaviour>());
            foreach (Transform child in go.transform.children) AddBehaviours(child.gameObject, list);
        }

        // Instantiate: copies the hierarchy and its components' serialized fields; references into the copy point at the copy.
        internal static GameObject Clone(GameObject original, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            GameObject copy;
            EngineHost.building++;
            try
            {
                copy = CopyTree(original, null, map);
                copy.name = original.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component from && !(from is Transform))
                        foreach (FieldInfo f in SerializedFields(from.GetType()))
                            f.SetValue(pair.Value, Remap(f.GetValue(from), map));
            }
            finally { EngineHost.EndBuild(); }
            return copy;
        }

        static GameObject CopyTree(GameObject from, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(from.name, true, false);
            go.activeFlag = from.activeFlag;
            go.transform.SetParentRaw(parent);
            go.transform.CopyLocal(from.transform);
            map[from] = go;
            map[from.transform] = go.transform;
            foreach (Component c in from.components)
            {
                if (c is Transform) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)cc).enabledFlag = b.enabledFlag;
                Attach(go, cc);
                map[c] = cc;
            }
            foreach (Transform child in from.transform.children)
                CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
            if (value is Array a)
            {
                Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) arr.SetValue(Remap(a.GetValue(i), map), i);
                return arr;
            }
            if (value != null && IsList(value.GetType()))
            {
                IList list = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value) list.Add(Remap(item, map));
                return list;
            }
            // Other values, including instances of [Serializable] classes and such elements inside
            // copied lists, are returned as they are, so original and copy share one nested
            // object; Unity's Instantiate copies such classes by value.
            return value;
        }
    }
}
