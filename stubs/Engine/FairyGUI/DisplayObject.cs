// Stand-in for FairyGUI's display layer: DisplayObject (a scene GameObject, nothing drawn), GoWrapper, Shape,
// and Stage, which ticks GTween tweens and transitions every frame through the player loop.
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public class DisplayObject
    {
        public GameObject gameObject { get; protected set; }
        public Transform cachedTransform { get { return gameObject.transform; } }
        public string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public DisplayObject(string name) { gameObject = new GameObject(name); }

        internal void SetParent(DisplayObject parent)
        {
            if (gameObject == null) return;
            gameObject.transform.SetParent(parent == null ? null : parent.cachedTransform, false);
        }

        public virtual void Dispose()
        {
            if (gameObject != null) Object.Destroy(gameObject);
        }
    }

    /// <summary>Holds a scene object (a skeleton or effect) inside the UI tree.</summary>
    public class GoWrapper : DisplayObject
    {
        public GoWrapper(GameObject go) : base("GoWrapper") { if (go != null) go.transform.SetParent(cachedTransform, false); }
    }

    /// <summary>The drawing of a graph: its size.</summary>
    public class Shape
    {
        public float width, height;
        public void DrawEllipse(Color fillColor) { }
    }

    public interface ITickable
    {
        /// <summary>Advances by the frame's time; false once finished.</summary>
        bool Tick();
    }

    /// <summary>Runs the UI's tweens and transitions each frame.</summary>
    public class Stage : MonoBehaviour
    {
        static Stage instance;
        readonly List<ITickable> items = new List<ITickable>();

        public static Stage inst
        {
            get
            {
                if (instance == null)
                {
                    GTween.active.Clear();
                    instance = new GameObject("Stage").AddComponent<Stage>();
                }
                return instance;
            }
        }

        internal void Add(ITickable t) { if (!items.Contains(t)) items.Add(t); }

        void Update()
        {
            foreach (var t in items.ToArray())
                if (!t.Tick()) items.Remove(t);
        }
    }
}
