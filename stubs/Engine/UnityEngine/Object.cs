// Stand-in for UnityEngine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform):
// objects live in a scene list; Destroy makes an object compare equal to null, as Unity does. Objects made while
// a prefab is built (Resources) are assets: outside the scene, never updated; Instantiate clones them live.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return o is Object u ? this == u : (o == null && this == null); }
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// Destruction is immediate here, with OnDestroy run during the call, unlike Unity, which
        /// delays it until after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go) go.DestroyAll();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            else obj.destroyed = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, (Transform)null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original is GameObject go) return (T)(Object)go.Clone(parent);
            if (original is Component c) return (T)(Object)c.gameObject.Clone(parent).components[c.gameObject.components.IndexOf(c)];
            // Other objects come back themselves, not copied, unlike Unity, which clones any
            // Object it is given.
            return original;
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = Instantiate(original, (Transform)null);
            var t = copy is GameObject go ? go.transform : copy is Component c ? c.transform : null;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return copy;
        }
        public static Object Instantiate(Object original) { return Instantiate<Object>(original); }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool activeSelfValue = true;
        /// <summary>While set, new objects are assets (prefabs): outside the scene, their behaviours never run.</summary>
        internal static bool buildingAsset;
        internal readonly bool asset = buildingAsset;

        public GameObject(string name)
        {
            this.name = name;
            var t = new Transform();
            t.gameObject = this;
            components.Add(t);
            if (!asset) roots.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get { return !asset && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            // Only this object's own behaviours get the calls, unlike Unity, which also notifies
            // children whose active state in the hierarchy changes.
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb) { if (value) mb.CallEnable(); else mb.CallDisable(); }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)AddComponent(typeof(T));
        }
        public Component AddComponent(Type type)
        {
            var c = AddRaw(type);
            if (c is MonoBehaviour mb && !asset) PlayerLoop.Register(mb);
            return c;
        }
        Component AddRaw(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            return c;
        }
        public T GetComponent<T>() where T : class
        {
            foreach (var c in components) if (c is T t && !c.destroyed) return t;
            return null;
        }
        public T GetComponentInChildren<T>() where T : class
        {
            var t = GetComponent<T>();
            if (t != null) return t;
            foreach (var child in transform.children)
            {
                t = child.gameObject.GetComponentInChildren<T>();
                if (t != null) return t;
            }
            return null;
        }

        /// <summary>An active scene object by name, searching the whole tree.</summary>
        public static GameObject Find(string name)
        {
            foreach (var go in roots.ToArray())
            {
                var f = go.FindActive(name);
                if (f != null) return f;
            }
            return null;
        }
        GameObject FindActive(string n)
        {
            if (destroyed || !activeSelfValue) return null;
            if (name == n) return this;
            foreach (var child in transform.children)
            {
                var f = child.gameObject.FindActive(n);
                if (f != null) return f;
            }
            return null;
        }

        internal void RemoveComponent(Component c)
        {
            if (c is MonoBehaviour mb) mb.CallDestroy();
            c.destroyed = true;
            components.Remove(c);
        }

        internal void DestroyAll()
        {
            if (destroyed) return;
            foreach (var child in transform.children.ToArray()) child.gameObject.DestroyAll();
            foreach (var c in components.ToArray())
            {
                if (c is MonoBehaviour mb) mb.CallDestroy();
                c.destroyed = true;
            }
            destroyed = true;
            transform.SetParent(null);
            roots.Remove(this);
        }

        /// <summary>A copy of this object and its children in the scene; its behaviours awake once all is copied.</summary>
        internal GameObject Clone(Transform parent)
        {
            bool was = buildingAsset;
            buildingAsset = false;
            var go = Copy(parent);
            buildingAsset = was;
            // A name already ending in "(Clone)" is kept as it is, where Unity adds another
            // "(Clone)".
            go.name = name.EndsWith("(Clone)") ? name : name + "(Clone)";
            go.Awaken();
            return go;
        }
        GameObject Copy(Transform parent)
        {
            var go = new GameObject(name);
            go.activeSelfValue = activeSelfValue;
            // The rotation is not copied, unlike Unity, whose copy keeps it.
            go.transform.localPosition = transform.localPosition;
            go.transform.localScale = transform.localScale;
            if (parent != null) go.transform.SetParent(parent);
            foreach (var c in components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = go.AddRaw(c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                c.CopyTo(copy);
            }
            foreach (var child in transform.children) child.gameObject.Copy(go.transform);
            return go;
        }
        void Awaken()
        {
            foreach (var c in components.ToArray()) if (c is MonoBehaviour mb) PlayerLoop.Register(mb);
            foreach (var child in transform.children.ToArray()) child.gameObject.Awaken();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        /// <summary>Copies what a clone keeps, as Unity does its serialized fields: the public fields other than
        /// delegates. Placeholders override it where they hold more.</summary>
        protected internal virtual void CopyTo(Component copy)
        {
            // Private serialized fields are skipped, and list or array values are shared rather
            // than copied, unlike Unity, which copies both.
            foreach (var f in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (!f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(copy, f.GetValue(this));
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting this only stores the flag, unlike Unity, which also calls OnEnable or OnDisable.
        /// </summary>
        public bool enabled { get; set; } = true;
    }
}
