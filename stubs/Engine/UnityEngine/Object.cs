// Stand-in for UnityEngine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform):
// objects live in a scene list; Destroy makes an object compare equal to null, as Unity does.
using System;
using System.Collections.Generic;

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

        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go) go.DestroyAll();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            else obj.destroyed = true;
        }
        public static void Destroy(Object obj, float t) { Destroy(obj); }
        public static void DestroyImmediate(Object obj) { Destroy(obj); }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go) return (T)(Object)go.Clone(null);
            return original;
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original is GameObject go) return (T)(Object)go.Clone(parent);
            return original;
        }
        public static Object Instantiate(Object original) { return Instantiate<Object>(original); }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool activeSelfValue = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            var t = new Transform();
            t.gameObject = this;
            components.Add(t);
            roots.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get { return activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
        public string tag { get; set; }
        public int layer { get; set; }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb) { if (value) mb.CallEnable(); else mb.CallDisable(); }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)AddComponent(typeof(T));
        }
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            if (c is MonoBehaviour mb) PlayerLoop.Register(mb);
            return c;
        }
        public T GetComponent<T>() where T : class
        {
            foreach (var c in components) if (c is T t && !c.destroyed) return t;
            return null;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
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
        public T[] GetComponentsInChildren<T>() where T : class
        {
            var list = new List<T>();
            Collect(list);
            return list.ToArray();
        }
        void Collect<T>(List<T> list) where T : class
        {
            foreach (var c in components) if (c is T t && !c.destroyed) list.Add(t);
            foreach (var child in transform.children) child.gameObject.Collect(list);
        }

        public static GameObject Find(string name)
        {
            foreach (var go in roots) if (!go.destroyed && go.name == name) return go;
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

        internal GameObject Clone(Transform parent)
        {
            var go = new GameObject(name.EndsWith("(Clone)") ? name : name + "(Clone)");
            go.activeSelfValue = activeSelfValue;
            go.transform.localPosition = transform.localPosition;
            go.transform.localScale = transform.localScale;
            foreach (var c in components)
            {
                if (c is Transform) continue;
                var copy = go.AddComponent(c.GetType());
                c.CopyTo(copy);
            }
            foreach (var child in transform.children)
            {
                var cc = child.gameObject.Clone(go.transform);
                cc.name = child.gameObject.name;
            }
            if (parent != null) go.transform.SetParent(parent);
            return go;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : class { return gameObject.GetComponentsInChildren<T>(); }
        /// <summary>Copies the fields a prefab's clone keeps; placeholders override it where they hold state.</summary>
        protected internal virtual void CopyTo(Component copy) { }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }
}
