// Stand-in for FairyGUI's UIPackage, PackageItem and UIObjectFactory: a package is a plain layout file
// (Resources/ui/NAME.txt) listing its components with the children, controllers and transitions code uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace FairyGUI
{
    public class PackageItem
    {
        public UIPackage owner { get; internal set; }
        public string name { get; internal set; }
        /// <summary>component, image, ... as the layout line names it.</summary>
        public string kind { get; internal set; }
        public string url { get { return "ui://" + owner.name + "/" + name; } }
        internal LayoutNode node;
    }

    internal class LayoutNode
    {
        public string kind, name, text;
        public readonly Dictionary<string, string> attrs = new Dictionary<string, string>();
        public readonly List<string> args = new List<string>();
        public readonly List<LayoutNode> children = new List<LayoutNode>();
        public int line;

        public string Attr(string key) { return attrs.TryGetValue(key, out var v) ? v : null; }
        public float Num(string key, float dflt)
        {
            var v = Attr(key);
            return v == null ? dflt : float.Parse(v, CultureInfo.InvariantCulture);
        }
    }

    public class UIPackage
    {
        static readonly List<UIPackage> packages = new List<UIPackage>();
        readonly Dictionary<string, PackageItem> items = new Dictionary<string, PackageItem>();

        public string name { get; private set; }
        public string assetPath { get; private set; }

        /// <summary>Loads the package at a Resources path such as "ui/main"; its name is the file's name.</summary>
        public static UIPackage AddPackage(string assetPath)
        {
            foreach (var p in packages) if (p.assetPath == assetPath) return p;
            var asset = Resources.Load<TextAsset>(assetPath);
            string text = asset == null ? null : asset.text;
            if (text == null)
            {
                Debug.LogError("FairyGUI: Cannot load ui package in '" + assetPath + "'");
                return null;
            }
            var pkg = new UIPackage { assetPath = assetPath, name = assetPath.Substring(assetPath.LastIndexOf('/') + 1) };
            foreach (var n in Parse(text, assetPath))
                pkg.items[n.name] = new PackageItem { owner = pkg, name = n.name, kind = n.kind, node = n };
            packages.Add(pkg);
            return pkg;
        }

        public static void RemovePackage(string packageIdOrName)
        {
            var pkg = packages.Find(p => p.assetPath == packageIdOrName || p.name == packageIdOrName);
            // An unknown id or name only logs an error in this stub; FairyGUI throws an exception.
            if (pkg == null) Debug.LogError("FairyGUI: '" + packageIdOrName + "' is not a valid package id or name.");
            else packages.Remove(pkg);
        }

        public static UIPackage GetByName(string name) { return packages.Find(p => p.name == name); }

        public PackageItem GetItemByName(string itemName) { return items.TryGetValue(itemName, out var i) ? i : null; }

        public static PackageItem GetItemByURL(string url)
        {
            if (url == null || !url.StartsWith("ui://")) return null;
            int slash = url.IndexOf('/', 5);
            if (slash < 0) return null;
            var pkg = GetByName(url.Substring(5, slash - 5));
            return pkg == null ? null : pkg.GetItemByName(url.Substring(slash + 1));
        }

        public static GObject CreateObject(string pkgName, string resName)
        {
            var pkg = GetByName(pkgName);
            return pkg == null ? null : pkg.CreateObject(resName);
        }
        public GObject CreateObject(string resName)
        {
            // A missing item gives null here without any log; FairyGUI also logs a "resource not
            // found" error.
            var item = GetItemByName(resName);
            return item == null ? null : Build(item, item.kind, null);
        }
        public static GObject CreateObjectFromURL(string url)
        {
            var item = GetItemByURL(url);
            return item == null ? null : Build(item, item.kind, null);
        }

        /// <summary>The item a src= or item= names: COMP of this package, or pkg/COMP, or a ui:// URL.</summary>
        PackageItem Resolve(string reference)
        {
            if (reference.StartsWith("ui://")) return GetItemByURL(reference);
            int slash = reference.IndexOf('/');
            if (slash < 0) return GetItemByName(reference);
            return GetItemByURL("ui://" + reference);
        }

        static GObject NewObject(string kind, PackageItem item)
        {
            if (item != null && UIObjectFactory.extensions.TryGetValue(item.url, out var type))
                return (GObject)Activator.CreateInstance(type);
            if (kind == "component" && item != null && item.node.Attr("extends") != null) kind = item.node.Attr("extends");
            switch (kind)
            {
                case "graph": return new GGraph();
                case "image": return new GImage();
                case "text": return new GTextField();
                case "richtext": return new GRichTextField();
                case "input": return new GTextInput();
                case "button": return new GButton();
                case "label": return new GLabel();
                case "list": return new GList();
                case "progress": case "slider": return new GProgressBar();
                case "loader": return new GLoader();
                case "group": return new GGroup();
                case "movieclip": return new GMovieClip();
                default: return new GComponent();
            }
        }

        /// <summary>Builds an object of a package item; use is the child line that places it (null at top level).</summary>
        static GObject Build(PackageItem item, string kind, LayoutNode use)
        {
            var obj = NewObject(kind, item);
            obj.packageItem = item;
            obj.name = use != null ? use.name : item.name;
            var def = item.node;
            obj.SetSize(def.Num("w", 0), def.Num("h", 0));
            if (obj is GComponent com)
            {
                if (def.kind == "component") item.owner.Fill(com, def);
                if (use != null) item.owner.Fill(com, use);
            }
            if (use != null) item.owner.Place(obj, use);
            else item.owner.Place(obj, def);
            // FairyGUI calls ConstructFromXML(null) on every component it builds. This stub calls
            // it only on objects of items that have an extension registered.
            if (obj is GComponent c && UIObjectFactory.extensions.ContainsKey(item.url)) c.ConstructFromXML(null);
            return obj;
        }

        /// <summary>Adds the controllers, children and transitions a layout node lists.</summary>
        void Fill(GComponent com, LayoutNode node)
        {
            foreach (var n in node.children)
            {
                if (n.kind == "controller")
                    com.AddController(new Controller(n.name, n.args.Count > 0 ? n.args[0].Split(',') : new string[0]));
                else if (n.kind == "transition")
                    com._transitions.Add(new Transition(n.name, n.args.Count > 0 ? float.Parse(n.args[0], CultureInfo.InvariantCulture) : 0) { owner = com, show = n.Attr("show") });
                else
                    com.AddChild(CreateChild(n));
            }
            foreach (var n in node.children)
            {
                var g = n.Attr("group");
                if (g == null) continue;
                var child = com.GetChild(n.name);
                child.group = com.GetChild(g) as GGroup ?? throw Error(n, "no group " + g);
            }
            // Gears: display=CTRL:PAGE,PAGE shows the child only on those pages; texts=CTRL gives it text= split at '|', one a page.
            foreach (var n in node.children)
            {
                var gear = (n.Attr("display") ?? n.Attr("texts"))?.Split(':');
                if (gear == null) continue;
                var c = com.GetController(gear[0]) ?? throw Error(n, "no controller " + gear[0]);
                c.gears.Add((com.GetChild(n.name), gear.Length > 1 ? gear[1].Split(',') : null, gear.Length > 1 ? null : n.text.Split('|')));
                c.ApplyGears();
            }
        }

        GObject CreateChild(LayoutNode n)
        {
            var src = n.Attr("src");
            if (src == null)
            {
                var obj = NewObject(n.kind, null);
                obj.name = n.name;
                if (obj is GComponent com) Fill(com, n);
                Place(obj, n);
                return obj;
            }
            var item = Resolve(src) ?? throw Error(n, "no component " + src);
            return Build(item, n.kind, n);
        }

        /// <summary>Sets what a line gives: position, size, visibility, fill, text, icon, list item and layout.</summary>
        void Place(GObject obj, LayoutNode n)
        {
            obj.SetPosition(n.Num("x", obj.x), n.Num("y", obj.y), 0);
            obj.SetSize(n.Num("w", obj.width), n.Num("h", obj.height));
            var v = n.Attr("visible");
            if (v != null) obj.visible = v != "false" && v != "0";
            if (obj is GImage img) img.fillAmount = n.Num("fill", img.fillAmount);
            if (n.Attr("icon") != null) obj.icon = n.Attr("icon");
            if (n.text != null) obj.text = n.text;
            if (obj is GList list)
            {
                var it = n.Attr("item");
                if (it != null) list.defaultItem = (Resolve(it) ?? throw Error(n, "no component " + it)).url;
                if (n.Attr("layout") == "row") list.layout = ListLayoutType.SingleRow;
            }
        }

        Exception Error(LayoutNode n, string what) { return new FormatException(assetPath + " line " + n.line + ": " + what); }

        /// <summary>Reads the layout: one item a line, nesting by two spaces, '#' comments, text= to the end of the line.</summary>
        static List<LayoutNode> Parse(string text, string path)
        {
            var top = new List<LayoutNode>();
            var stack = new List<LayoutNode>();
            var lines = text.Replace("\r", "").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                string body = line.TrimStart(' ');
                if (body.Length == 0 || body[0] == '#') continue;
                int depth = (line.Length - body.Length) / 2;
                var n = new LayoutNode { line = i + 1 };
                int t = body.StartsWith("text=") ? 0 : body.IndexOf(" text=");
                if (t >= 0)
                {
                    n.text = body.Substring(t + (t == 0 ? 5 : 6));
                    body = body.Substring(0, t);
                }
                else if (body.IndexOf(" #") >= 0) body = body.Substring(0, body.IndexOf(" #"));
                var parts = body.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 2) throw new FormatException(path + " line " + n.line + ": KIND NAME expected");
                n.kind = parts[0];
                n.name = parts[1];
                for (int k = 2; k < parts.Length; k++)
                {
                    int eq = parts[k].IndexOf('=');
                    if (eq > 0) n.attrs[parts[k].Substring(0, eq)] = parts[k].Substring(eq + 1);
                    else n.args.Add(parts[k]);
                }
                if (depth > stack.Count) throw new FormatException(path + " line " + n.line + ": indented too far");
                stack.RemoveRange(depth, stack.Count - depth);
                if (depth == 0) top.Add(n);
                else stack[depth - 1].children.Add(n);
                stack.Add(n);
            }
            return top;
        }
    }

    public static class UIObjectFactory
    {
        internal static readonly Dictionary<string, Type> extensions = new Dictionary<string, Type>();

        /// <summary>Objects of that package item are made as the given GComponent subclass.</summary>
        public static void SetPackageItemExtension(string url, Type type) { extensions[url] = type; }
    }
}

namespace FairyGUI.Utils { internal static class ToolSet { } }
