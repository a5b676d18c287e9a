// Stands in for the Unity engine (part 1: Object, GameObject, Component, Behaviour, serialization attributes).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal bool destroyed;
        internal int id = ++nextId;
        string objName = "";

        public string name
        {
            get => this is Component c && c.gameObject is not null ? c.gameObject.name : objName;
            set { if (this is Component c && c.gameObject is not null) c.gameObject.name = value; else objName = value; }
        }
        public int GetInstanceID() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => other is Object o ? this == o : other is null && !this;
        public override int GetHashCode() => id;

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => !a || !b ? !a && !b : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (obj) UnityPlayer.pendingDestroys.Add((obj, UnityPlayer.time + UnityPlayer.D(t)));
        }
        public static void DestroyImmediate(Object obj) => UnityPlayer.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Marks the root of whatever object it is given; Unity keeps only root game objects
            // this way and, for a child, logs a warning and keeps nothing.
            if (go) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type)
        {
            // As in Unity, the array is of the type asked for, so `as T[]` works on it.
            Object[] found = UnityPlayer.AllObjects(type, false).ToArray();
            Array typed = Array.CreateInstance(type, found.Length);
            Array.Copy(found, typed, found.Length);
            return (Object[])typed;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static Object Instantiate(Object original, Transform parent)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject ?? (original as Component)?.gameObject;
            // Objects that are neither game objects nor components get a member-wise copy: fields
            // holding arrays, lists or other objects are shared with the original, and the name
            // gets no "(Clone)" suffix, unlike Unity, which copies the serialized data and names
            // the copy with that suffix.
            if (go is null) return original.CloneShallow();
            var map = new Dictionary<Object, Object>();
            var clone = go.CloneTree(map);
            clone.name = go.name + "(Clone)";
            foreach (var pair in map) if (pair.Value is Component c) UnityPlayer.Remap(c, map);
            if (parent) clone.transform.SetParent(parent, false);
            UnityPlayer.Activate(clone);
            return map[original];
        }
        internal Object CloneShallow() { var c = (Object)MemberwiseClone(); c.id = ++nextId; return c; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, keepOnLoad;
        public Transform transform { get; internal set; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is taken; Unity throws when the tag is not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)Activator.CreateInstance(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            transform.gameObject = this;
            this.components.Add(transform);
            UnityPlayer.gameObjects.Add(this);
            foreach (var t in components) if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }
        internal GameObject(bool bare) { }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            UnityPlayer.Activate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!r.m_Type0.IsAbstract && !r.m_Type0.IsInterface && GetComponent(r.m_Type0) is null) AddComponent(r.m_Type0);
            if (type == typeof(RectTransform) || type == typeof(Transform)) return transform.ToRect(type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            UnityPlayer.Register(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        public T GetComponentInParent<T>(bool includeInactive = false) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = transform; t is not null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }
        internal IEnumerable<GameObject> Tree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var c in transform.children.ToArray())
                foreach (var g in c.gameObject.Tree(includeInactive)) yield return g;
        }

        public void SendMessage(string methodName, object value)
        {
            bool found = false;
            foreach (var c in components.ToArray())
            {
                var m = (value == null ? null : UnityPlayer.FindMethod(c.GetType(), methodName, 1)) ?? UnityPlayer.FindMethod(c.GetType(), methodName, 0);
                if (m is null) continue;
                found = true;
                UnityPlayer.Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!found)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// Matches the whole name only; Unity also takes a path such as "Parent/Child" and walks
        /// the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => UnityPlayer.gameObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        public static GameObject FindGameObjectWithTag(string tag) => UnityPlayer.gameObjects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var clone = new GameObject(true) { active = active, tag = tag };
            clone.name = name;
            map[this] = clone;
            UnityPlayer.gameObjects.Add(clone);
            foreach (var c in components.Where(c => !c.destroyed))
            {
                var cc = (Component)c.CloneShallow();
                cc.gameObject = clone;
                cc.ResetState();
                clone.components.Add(cc);
                map[c] = cc;
                if (cc is Transform t) { clone.transform = t; t.children = new List<Transform>(); t.parentT = null; }
                else if (cc is Behaviour b) UnityPlayer.behaviours.Add(b);
            }
            foreach (var child in transform.children)
            {
                var cg = child.gameObject.CloneTree(map);
                cg.transform.parentT = clone.transform;
                clone.transform.children.Add(cg.transform);
            }
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject?.transform;
        internal virtual void ResetState() { }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true, awoken, started, live;
        public bool enabled
        {
            get => enabledFlag;
            set { if (enabledFlag == value) return; enabledFlag = value; UnityPlayer.Refresh(this); }
        }
        public bool isActiveAndEnabled => live;
        internal override void ResetState() { awoken = started = live = false; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
