// Stand-in for FairyGUI's GObject and its simple kinds (GImage, GGraph, GTextField, GRichTextField, GTextInput,
// GLoader, GGroup, GMovieClip): geometry as plain numbers, each object owning a scene GameObject; nothing drawn.
using UnityEngine;

namespace FairyGUI
{
    public class GObject
    {
        float _x, _y, _width, _height, _scaleX = 1, _scaleY = 1, _alpha = 1;
        Vector2 _pivot;
        bool _pivotAsAnchor, _visible = true;
        int _sortingOrder;
        GGroup _group;
        EventListener _onClick;

        string _name = "";
        public string name
        {
            get { return _name; }
            set { _name = value ?? ""; if (node.gameObject != null) node.name = _name; }
        }
        public bool grayed, touchable = true;
        public GComponent parent { get; internal set; }
        /// <summary>The object's place in the scene tree; displayObject is it, except for a graph showing a native object.</summary>
        internal readonly DisplayObject node;
        public virtual DisplayObject displayObject { get { return node; } }
        public PackageItem packageItem { get; internal set; }
        public string resourceURL { get { return packageItem == null ? null : packageItem.url; } }
        public bool isDisposed { get; private set; }

        public GObject()
        {
            node = new DisplayObject(GetType().Name);
        }

        public EventListener onClick { get { return _onClick ?? (_onClick = new EventListener(this, "onClick")); } }

        public virtual string text { get { return null; } set { } }
        public virtual string icon { get { return null; } set { } }

        public float x { get { return _x; } set { SetPosition(value, _y, 0); } }
        public float y { get { return _y; } set { SetPosition(_x, value, 0); } }
        public Vector3 position { get { return new Vector3(_x, _y, 0); } set { SetPosition(value.x, value.y, value.z); } }
        public void SetXY(float xv, float yv) { SetPosition(xv, yv, 0); }
        public void SetPosition(float xv, float yv, float zv)
        {
            // The z argument is dropped in this stub, while FairyGUI keeps it on the object.
            _x = xv;
            _y = yv;
            UpdateTransform();
        }

        public float width { get { return _width; } set { SetSize(value, _height); } }
        public float height { get { return _height; } set { SetSize(_width, value); } }
        public Vector2 size { get { return new Vector2(_width, _height); } set { SetSize(value.x, value.y); } }
        public void SetSize(float wv, float hv) { SetSize(wv, hv, false); }
        public virtual void SetSize(float wv, float hv, bool ignorePivot)
        {
            _width = wv < 0 ? 0 : wv;
            _height = hv < 0 ? 0 : hv;
            UpdateTransform();
        }
        public float actualWidth { get { return _width * _scaleX; } }
        public float actualHeight { get { return _height * _scaleY; } }

        public float scaleX { get { return _scaleX; } set { SetScale(value, _scaleY); } }
        public float scaleY { get { return _scaleY; } set { SetScale(_scaleX, value); } }
        public Vector2 scale { get { return new Vector2(_scaleX, _scaleY); } set { SetScale(value.x, value.y); } }
        public void SetScale(float sx, float sy)
        {
            _scaleX = sx;
            _scaleY = sy;
            UpdateTransform();
        }

        public Vector2 pivot { get { return _pivot; } set { SetPivot(value.x, value.y, _pivotAsAnchor); } }
        public bool pivotAsAnchor { get { return _pivotAsAnchor; } set { SetPivot(_pivot.x, _pivot.y, value); } }
        public void SetPivot(float xv, float yv) { SetPivot(xv, yv, false); }
        public void SetPivot(float xv, float yv, bool asAnchor)
        {
            _pivot = new Vector2(xv, yv);
            _pivotAsAnchor = asAnchor;
            UpdateTransform();
        }

        /// <summary>Where the top left corner sits in the parent (x, y name the pivot when it is the anchor).</summary>
        Vector2 Origin
        {
            get
            {
                if (!_pivotAsAnchor) return new Vector2(_x, _y);
                return new Vector2(_x - _pivot.x * actualWidth, _y - _pivot.y * actualHeight);
            }
        }

        void UpdateTransform()
        {
            var t = node.gameObject == null ? null : node.cachedTransform;
            if (t == null) return;
            var o = Origin;
            t.localPosition = new Vector3(o.x, -o.y, 0);
            t.localScale = new Vector3(_scaleX, _scaleY, 1);
        }

        /// <summary>
        /// Alpha is only stored here, while FairyGUI also applies it to the display object.
        /// </summary>
        public float alpha { get { return _alpha; } set { _alpha = value; } }

        public bool visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value) return;
                _visible = value;
                UpdateActive();
            }
        }
        /// <summary>Shown when it and its group are visible.</summary>
        internal bool internalVisible { get { return _visible && (_group == null || _group.internalVisible); } }
        internal virtual void UpdateActive()
        {
            if (node.gameObject != null) node.gameObject.SetActive(internalVisible);
        }
        /// <summary>True while the object is shown under GRoot.</summary>
        public bool onStage
        {
            get
            {
                if (isDisposed || node.gameObject == null || !node.gameObject.activeInHierarchy) return false;
                GObject o = this;
                while (o.parent != null) o = o.parent;
                return o is GRoot;
            }
        }

        public GGroup group { get { return _group; } set { _group = value; UpdateActive(); } }

        public int sortingOrder
        {
            get { return _sortingOrder; }
            set
            {
                if (value < 0) value = 0;
                if (_sortingOrder == value) return;
                _sortingOrder = value;
                if (parent != null) parent.ChildSortingOrderChanged(this);
            }
        }

        public GComponent asCom { get { return this as GComponent; } }
        public GButton asButton { get { return this as GButton; } }
        public GProgressBar asProgress { get { return this as GProgressBar; } }
        public GList asList { get { return this as GList; } }
        public GImage asImage { get { return this as GImage; } }
        public GGraph asGraph { get { return this as GGraph; } }
        public GGroup asGroup { get { return this as GGroup; } }
        public GTextField asTextField { get { return this as GTextField; } }
        public GTextInput asTextInput { get { return this as GTextInput; } }
        public GLoader asLoader { get { return this as GLoader; } }

        /// <summary>A point of this object in the coordinates of its parent.</summary>
        Vector2 ToParent(Vector2 pt)
        {
            var o = Origin;
            return new Vector2(o.x + pt.x * _scaleX, o.y + pt.y * _scaleY);
        }
        Vector2 FromParent(Vector2 pt)
        {
            var o = Origin;
            return new Vector2((pt.x - o.x) / (_scaleX == 0 ? 1 : _scaleX), (pt.y - o.y) / (_scaleY == 0 ? 1 : _scaleY));
        }

        public Vector2 LocalToRoot(Vector2 pt, GRoot r)
        {
            for (GObject o = this; o != null && o != r; o = o.parent) pt = o.ToParent(pt);
            return pt;
        }
        public Vector2 RootToLocal(Vector2 pt, GRoot r)
        {
            var chain = new System.Collections.Generic.List<GObject>();
            for (GObject o = this; o != null && o != r; o = o.parent) chain.Add(o);
            for (int i = chain.Count - 1; i >= 0; i--) pt = chain[i].FromParent(pt);
            return pt;
        }

        /// <summary>A point of this object in the coordinates of targetSpace (the root when null).</summary>
        public Vector2 TransformPoint(Vector2 pt, GObject targetSpace)
        {
            pt = LocalToRoot(pt, null);
            return targetSpace == null ? pt : targetSpace.RootToLocal(pt, null);
        }

        public GTweener TweenMoveX(float endValue, float duration)
        {
            return GTween.To(_x, endValue, duration).SetTarget(this, TweenPropType.X);
        }
        public GTweener TweenMoveY(float endValue, float duration)
        {
            return GTween.To(_y, endValue, duration).SetTarget(this, TweenPropType.Y);
        }

        public void RemoveFromParent()
        {
            if (parent != null) parent.RemoveChild(this);
        }

        public virtual void Dispose()
        {
            if (isDisposed) return;
            isDisposed = true;
            RemoveFromParent();
            TweenManager.KillTweens(this, TweenPropType.None, false);
            node.Dispose();
        }
    }

    public class GImage : GObject
    {
        public float fillAmount = 1;
    }

    public class GGraph : GObject
    {
        readonly DisplayObject shapeObject;
        public Shape shape { get; } = new Shape();
        public GoWrapper nativeObject { get; private set; }

        public GGraph()
        {
            shapeObject = new DisplayObject("Shape");
            shapeObject.SetParent(node);
        }
        /// <summary>The drawn shape, or the native object once one is set (as FairyGUI swaps them).</summary>
        public override DisplayObject displayObject { get { return (DisplayObject)nativeObject ?? shapeObject; } }

        /// <summary>Shows a scene object in the graph: its GameObject goes under the graph's.</summary>
        public void SetNativeObject(GoWrapper obj)
        {
            if (nativeObject == obj) return;
            if (nativeObject != null) nativeObject.Dispose();
            nativeObject = obj;
            if (obj != null) obj.SetParent(node);
        }
    }

    public class GTextField : GObject
    {
        protected string _text = "";
        public override string text { get { return _text; } set { _text = value ?? ""; } }
    }

    public class GRichTextField : GTextField { }

    public class GTextInput : GTextField
    {
        static GTextInput focused;
        EventListener _onFocusIn, _onFocusOut;

        public int maxLength;

        public EventListener onFocusIn { get { return _onFocusIn ?? (_onFocusIn = new EventListener(this, "onFocusIn")); } }
        public EventListener onFocusOut { get { return _onFocusOut ?? (_onFocusOut = new EventListener(this, "onFocusOut")); } }

        public override string text
        {
            get { return _text; }
            set
            {
                value = value ?? "";
                if (maxLength > 0 && value.Length > maxLength) value = value.Substring(0, maxLength);
                _text = value;
            }
        }

        /// <summary>Takes the focus: the previous input loses it.</summary>
        public void RequestFocus()
        {
            if (focused == this) return;
            var old = focused;
            focused = this;
            if (old != null && !old.isDisposed) old.onFocusOut.Call();
            onFocusIn.Call();
        }

        public override void Dispose()
        {
            if (focused == this) focused = null;
            base.Dispose();
        }
    }

    public class GLoader : GObject
    {
        public string url;
        public override string icon { get { return url; } set { url = value; } }
    }

    public class GGroup : GObject
    {
        internal override void UpdateActive()
        {
            base.UpdateActive();
            if (parent == null) return;
            foreach (var c in parent.GetChildren()) if (c.group == this) c.UpdateActive();
        }
    }

    public class GMovieClip : GObject { }
}
