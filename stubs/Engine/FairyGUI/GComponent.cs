// Stand-in for FairyGUI's GComponent and its kinds GButton, GLabel, GProgressBar, and for GRoot and ScrollPane:
// the child list (mirrored by the scene's Transform tree), controllers, transitions and scrolling as numbers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public class GComponent : GObject
    {
        protected readonly List<GObject> _children = new List<GObject>();
        internal readonly List<Controller> _controllers = new List<Controller>();
        internal readonly List<Transition> _transitions = new List<Transition>();
        ScrollPane _scrollPane;

        public bool fairyBatching;
        public List<Controller> Controllers { get { return _controllers; } }
        public int numChildren { get { return _children.Count; } }
        public virtual ScrollPane scrollPane { get { return _scrollPane ?? (_scrollPane = new ScrollPane(this)); } }
        /// <summary>Called once the layout has built the children, as FairyGUI's ConstructFromXML.</summary>
        public virtual void ConstructFromXML(object xml) { }

        public GObject AddChild(GObject child) { return AddChildAt(child, _children.Count); }
        public virtual GObject AddChildAt(GObject child, int index)
        {
            if (child.parent == this) { SetChildIndex(child, index); return child; }
            child.RemoveFromParent();
            // An index out of range is clamped to the ends here, where FairyGUI throws for an
            // invalid child index.
            index = Math.Min(Math.Max(index, 0), _children.Count);
            if (child.sortingOrder == 0)
                while (index > 0 && _children[index - 1].sortingOrder > 0) index--;
            else
            {
                index = _children.Count;
                while (index > 0 && _children[index - 1].sortingOrder > child.sortingOrder) index--;
            }
            _children.Insert(index, child);
            child.parent = this;
            child.node.SetParent(node);
            if (child.group != null) child.UpdateActive();
            return child;
        }

        public GObject RemoveChild(GObject child) { return RemoveChild(child, false); }
        public GObject RemoveChild(GObject child, bool dispose)
        {
            int i = _children.IndexOf(child);
            if (i >= 0) RemoveChildAt(i, dispose);
            return child;
        }
        public virtual GObject RemoveChildAt(int index, bool dispose)
        {
            var child = _children[index];
            _children.RemoveAt(index);
            child.parent = null;
            if (dispose) child.Dispose();
            else child.node.SetParent(null);
            return child;
        }
        public void RemoveChildren() { RemoveChildren(0, -1, false); }
        public void RemoveChildren(int beginIndex, int endIndex, bool dispose)
        {
            if (endIndex < 0 || endIndex >= _children.Count) endIndex = _children.Count - 1;
            for (int i = beginIndex; i <= endIndex; i++) RemoveChildAt(beginIndex, dispose);
        }

        public GObject GetChild(string name)
        {
            foreach (var c in _children) if (c.name == name) return c;
            return null;
        }
        public GObject GetChildAt(int index) { return _children[index]; }
        public GObject[] GetChildren() { return _children.ToArray(); }
        public int GetChildIndex(GObject child) { return _children.IndexOf(child); }

        public void SetChildIndex(GObject child, int index)
        {
            int old = _children.IndexOf(child);
            if (old < 0) throw new ArgumentException("Not a child of this container");
            if (child.sortingOrder > 0) return;
            _children.RemoveAt(old);
            int limit = 0;
            while (limit < _children.Count && _children[limit].sortingOrder == 0) limit++;
            _children.Insert(Math.Min(Math.Max(index, 0), limit), child);
        }
        /// <summary>Moves the child so that it sits just before what is at index now.</summary>
        public int SetChildIndexBefore(GObject child, int index)
        {
            int old = _children.IndexOf(child);
            if (old < 0) throw new ArgumentException("Not a child of this container");
            if (old < index) index--;
            SetChildIndex(child, index);
            return _children.IndexOf(child);
        }

        internal void ChildSortingOrderChanged(GObject child)
        {
            _children.Remove(child);
            child.parent = null;
            AddChildAt(child, _children.Count);
        }

        public Controller GetController(string name)
        {
            foreach (var c in _controllers) if (c.name == name) return c;
            return null;
        }
        public void AddController(Controller c)
        {
            _controllers.Add(c);
        }

        public Transition GetTransition(string name)
        {
            foreach (var t in _transitions) if (t.name == name) return t;
            return null;
        }

        public void MakeFullScreen() { SetSize(GRoot.inst.width, GRoot.inst.height); }

        public override void Dispose()
        {
            if (isDisposed) return;
            foreach (var t in _transitions) t.Stop(false, false);
            foreach (var c in _children.ToArray()) c.Dispose();
            base.Dispose();
        }
    }

    public class GButton : GComponent
    {
        string _title, _icon;
        bool _selected;

        public string title
        {
            get { return _title; }
            set { _title = value; var t = GetChild("title"); if (t != null) t.text = value; }
        }
        public override string text { get { return title; } set { title = value; } }
        public override string icon
        {
            get { return _icon; }
            set { _icon = value; var t = GetChild("icon"); if (t != null) t.icon = value; }
        }

        /// <summary>The state shows on the button's "button" controller (up, down, ...) when it has one.</summary>
        public bool selected
        {
            get { return _selected; }
            set
            {
                // This stub stores and shows the selected state for any button, unlike FairyGUI,
                // which ignores it for a button in Common mode.
                _selected = value;
                var c = GetController("button");
                if (c != null && c.pageCount > 1) c.selectedIndex = value ? 1 : 0;
            }
        }

        /// <summary>Plays the pressed look only (no art here); the click itself is not fired, as in FairyGUI.</summary>
        public void FireClick(bool downEffect) { }
    }

    public class GLabel : GComponent
    {
        string _title, _icon;
        public string title
        {
            get { return _title; }
            set { _title = value; var t = GetChild("title"); if (t != null) t.text = value; }
        }
        public override string text { get { return title; } set { title = value; } }
        public override string icon
        {
            get { return _icon; }
            set { _icon = value; var t = GetChild("icon"); if (t != null) t.icon = value; }
        }
    }

    public class GProgressBar : GComponent
    {
        double _value, _max = 100;

        public double value { get { return _value; } set { _value = value; Update(); } }
        public double max { get { return _max; } set { _max = value; Update(); } }

        /// <summary>The "title" child shows the percentage, as the default title type does.</summary>
        void Update()
        {
            var t = GetChild("title");
            if (t == null) return;
            double p = _max == 0 ? 0 : Math.Min(Math.Max(_value / _max, 0), 1);
            t.text = Math.Floor(p * 100) + "%";
        }
    }

    public class GRoot : GComponent
    {
        public static float designWidth = 1280, designHeight = 720;
        static GRoot instance;

        public static GRoot inst
        {
            get
            {
                if (instance == null || instance.node.gameObject == null)
                {
                    instance = new GRoot();
                    instance.name = "GRoot";
                    // The root takes the fixed design size here, where FairyGUI sizes GRoot from
                    // the screen.
                    instance.SetSize(designWidth, designHeight);
                }
                return instance;
            }
        }
    }

    public class ScrollPane
    {
        readonly GComponent owner;
        float _posX, _posY;

        public float TWEEN_TIME_GO = 0.5f;
        public ScrollPane(GComponent owner) { this.owner = owner; }

        public float viewWidth { get { return owner.width; } }
        public float viewHeight { get { return owner.height; } }
        public float contentWidth { get { return Extent(true); } }
        public float contentHeight { get { return Extent(false); } }
        public Vector2 _overlapSize { get { return new Vector2(Math.Max(0, contentWidth - viewWidth), Math.Max(0, contentHeight - viewHeight)); } }

        float Extent(bool horizontal)
        {
            float m = 0;
            foreach (var c in owner.GetChildren())
            {
                if (!c.visible) continue;
                m = Math.Max(m, horizontal ? c.x + c.actualWidth : c.y + c.actualHeight);
            }
            return m;
        }

        public float posY { get { return _posY; } set { SetPosY(value, false); } }
        public float percX
        {
            get { float o = _overlapSize.x; return o == 0 ? 0 : _posX / o; }
            set { SetPosX(value * _overlapSize.x, false); }
        }

        /// <summary>Scrolling is instant: the view shows nothing, so an animated scroll ends at once.</summary>
        public void SetPosX(float value, bool ani) { _posX = Mathf.Clamp(value, 0, _overlapSize.x); }
        public void SetPosY(float value, bool ani) { _posY = Mathf.Clamp(value, 0, _overlapSize.y); }

        /// <summary>Scrolls so that the object is in view (at the start of the view when setFirst).</summary>
        public void ScrollToView(GObject obj, bool ani, bool setFirst)
        {
            if (setFirst || obj.y < _posY || obj.y + obj.actualHeight > _posY + viewHeight)
                SetPosY(setFirst || obj.y < _posY ? obj.y : obj.y + obj.actualHeight - viewHeight, ani);
            if (setFirst || obj.x < _posX || obj.x + obj.actualWidth > _posX + viewWidth)
                SetPosX(setFirst || obj.x < _posX ? obj.x : obj.x + obj.actualWidth - viewWidth, ani);
        }
    }
}
