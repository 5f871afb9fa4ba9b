// Stand-in for FairyGUI's GList: items from the default item with a pool, an item renderer, selection,
// and a single row or column layout that scrolling uses.
using System.Collections.Generic;

namespace FairyGUI
{
    public delegate void ListItemRenderer(int index, GObject item);

    public enum ListLayoutType { SingleColumn, SingleRow }

    public class GList : GComponent
    {
        readonly Dictionary<string, Queue<GObject>> pool = new Dictionary<string, Queue<GObject>>();
        readonly HashSet<GObject> hooked = new HashSet<GObject>();
        EventListener _onClickItem;
        ListLayoutType _layout;

        public string defaultItem;
        public ListItemRenderer itemRenderer;
        public bool foldInvisibleItems, scrollItemToViewOnClick = true;
        public int lineGap, columnGap;

        public EventListener onClickItem { get { return _onClickItem ?? (_onClickItem = new EventListener(this, "onClickItem")); } }
        public ListLayoutType layout { get { return _layout; } set { _layout = value; Arrange(); } }

        /// <summary>Places the items one after another; hidden ones take no room when foldInvisibleItems.</summary>
        internal void Arrange()
        {
            float pos = 0;
            foreach (var c in _children)
            {
                if (foldInvisibleItems && !c.visible) continue;
                if (_layout == ListLayoutType.SingleRow) { c.SetXY(pos, 0); pos += c.actualWidth + columnGap; }
                else { c.SetXY(0, pos); pos += c.actualHeight + lineGap; }
            }
        }

        public override GObject AddChildAt(GObject child, int index)
        {
            base.AddChildAt(child, index);
            if (child is GButton b && hooked.Add(b)) b.onClick.Add(() => ClickItem(b));
            Arrange();
            return child;
        }

        public override GObject RemoveChildAt(int index, bool dispose)
        {
            var child = base.RemoveChildAt(index, dispose);
            if (child is GButton b) b.selected = false;
            Arrange();
            return child;
        }

        void ClickItem(GObject item)
        {
            if (item.parent != this) return;
            selectedIndex = GetChildIndex(item);
            if (scrollItemToViewOnClick) scrollPane.ScrollToView(item, true, false);
            // The event carries no data here, where FairyGUI passes the clicked item in the event
            // context's data.
            onClickItem.Call();
        }

        public GObject GetFromPool(string url)
        {
            if (string.IsNullOrEmpty(url)) url = defaultItem;
            if (url == null) return null;
            if (pool.TryGetValue(url, out var q) && q.Count > 0)
            {
                var o = q.Dequeue();
                o.visible = true;
                return o;
            }
            return UIPackage.CreateObjectFromURL(url);
        }
        public void ReturnToPool(GObject obj)
        {
            string url = obj.resourceURL ?? defaultItem;
            if (!pool.TryGetValue(url, out var q)) pool[url] = q = new Queue<GObject>();
            q.Enqueue(obj);
        }

        public GObject AddItemFromPool() { return AddItemFromPool(null); }
        public GObject AddItemFromPool(string url)
        {
            var o = GetFromPool(url);
            return o == null ? null : AddChild(o);
        }
        public void RemoveChildrenToPool()
        {
            while (_children.Count > 0) ReturnToPool(RemoveChildAt(0, false));
        }

        public int numItems
        {
            get { return _children.Count; }
            set
            {
                while (_children.Count > value) ReturnToPool(RemoveChildAt(_children.Count - 1, false));
                while (_children.Count < value) AddItemFromPool();
                if (itemRenderer != null)
                    for (int i = 0; i < _children.Count; i++) itemRenderer(i, _children[i]);
                Arrange();
            }
        }

        public int selectedIndex
        {
            get
            {
                for (int i = 0; i < _children.Count; i++) if (_children[i] is GButton b && b.selected) return i;
                return -1;
            }
            set
            {
                for (int i = 0; i < _children.Count; i++) if (_children[i] is GButton b) b.selected = i == value;
            }
        }

        public void ScrollToView(int index) { ScrollToView(index, false, false); }
        public void ScrollToView(int index, bool ani) { ScrollToView(index, ani, false); }
        public void ScrollToView(int index, bool ani, bool setFirst)
        {
            Arrange();
            scrollPane.ScrollToView(GetChildAt(index), ani, setFirst);
        }
    }
}
