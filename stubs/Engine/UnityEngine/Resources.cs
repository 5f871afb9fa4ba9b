// Stand-in for UnityEngine.Resources, TextAsset, WWW, ScriptableObject and HeaderAttribute: files under the
// project's Resources/ folder load as text assets; art (prefabs, sounds) loads as blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        /// <summary>Adds to a placeholder prefab (root, Resources path) what others own, e.g. the skeleton's
        /// SkeletonAnimation; add with +=. It runs once per path, while the prefab is built as an asset.</summary>
        public static Action<GameObject, string> placeholderBuilder;

        public static Object Load(string path)
        {
            return (Object)Text(path) ?? (path.StartsWith("sgry/") ? Prefab(path) : null);
        }

        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(GameObject)) return (T)(Object)Prefab(path);
            if (typeof(T) == typeof(AudioClip)) return (T)Placeholder(path, () => new AudioClip());
            if (typeof(T).IsAssignableFrom(typeof(TextAsset))) return (T)(Object)Text(path);
            return null;
        }

        /// <summary>Resources/path.ext for any extension, as a text asset; null if there is none.</summary>
        static TextAsset Text(string path)
        {
            string file = Path.Combine(Application.dataPath, "Resources", path);
            string dir = Path.GetDirectoryName(file);
            if (!Directory.Exists(dir)) return null;
            foreach (var f in Directory.GetFiles(dir, Path.GetFileName(file) + ".*"))
                if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(file) && !f.EndsWith(".meta"))
                    return new TextAsset(File.ReadAllBytes(f)) { name = Name(path) };
            return null;
        }

        /// <summary>A blank prefab: the root with a ParticleSystem, children "skeleton" and "hp".</summary>
        static GameObject Prefab(string path)
        {
            return (GameObject)Placeholder(path, () =>
            {
                var go = new GameObject(Name(path));
                go.AddComponent<ParticleSystem>();
                new GameObject("skeleton").transform.SetParent(go.transform);
                new GameObject("hp").transform.SetParent(go.transform);
                if (placeholderBuilder != null) placeholderBuilder(go, path);
                return go;
            });
        }

        static string Name(string path) { return path.Substring(path.LastIndexOf('/') + 1); }

        static Object Placeholder(string path, Func<Object> make)
        {
            Object o;
            if (placeholders.TryGetValue(path, out o)) return o;
            bool was = GameObject.buildingAsset;
            GameObject.buildingAsset = true;
            try { o = make(); }
            finally { GameObject.buildingAsset = was; }
            o.name = Name(path);
            placeholders[path] = o;
            return o;
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; private set; }
        public string text { get { return new StreamReader(new MemoryStream(bytes), Encoding.UTF8).ReadToEnd(); } }
        public TextAsset(byte[] bytes) { this.bytes = bytes; }
    }

    /// <summary>Reads a local file ("file://" URL or plain path) at once: isDone is true on return.</summary>
    public class WWW
    {
        public bool isDone { get { return true; } }
        public byte[] bytes { get; private set; }

        public WWW(string url)
        {
            bytes = new byte[0];
            try
            {
                bytes = File.ReadAllBytes(url.StartsWith("file:") ? new Uri(url).LocalPath : url);
            }
            catch (Exception) { }
        }
    }

    public class ScriptableObject : Object { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }
}
