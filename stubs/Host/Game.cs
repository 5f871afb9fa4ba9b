// Stand-in for the host (Unity's player): starts the game scene and runs it, one command at a time.
using System;
using System.IO;
using System.Text;
using FairyGUI;
using UnityEngine;

namespace Host
{
    public class Game : IDisposable
    {
        /// <summary>
        /// Each step advances the clock by this fixed 1/30 second, while Unity's player times its
        /// frames by the real clock.
        /// </summary>
        public const float Frame = 1 / 30f;
        public GameServer.Server server;
        /// <summary>Set when the game quits itself (Application.Quit).</summary>
        public bool quit;

        /// <summary>The weapon prefabs (sgry/weapon/arrow, magic) carry the game's Weapon with their kind.</summary>
        static Game()
        {
            Resources.placeholderBuilder += (go, path) =>
            {
                if (path.StartsWith("sgry/weapon/"))
                    go.AddComponent<Weapon>().type = path.EndsWith("magic") ? WeaponType.MAGIC : WeaponType.ARROW;
            };
        }

        /// <summary>A new scene: the game server, then "Main Camera" with the game's start class.</summary>
        public void Start()
        {
            PlayerLoop.Reset();
            Application.quitting += OnQuit;
            server = new GameServer.Server();
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
            new GameObject("Main Camera").AddComponent<GameManager>();
            PlayerLoop.Step(Frame);
        }

        /// <summary>Runs one typed command; returns what it prints (null to quit).</summary>
        public string Run(string line)
        {
            line = line.Trim();
            if (quit) return null;
            if (line.Length == 0) return "";
            int sp = line.IndexOf(' ');
            string cmd = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            switch (cmd)
            {
                case "show": return Show();
                case "click":
                    {
                        GObject obj = Find(arg);
                        if (obj == null) return "no visible object at " + arg;
                        // This fires the click handlers directly, with no pointer or touch event
                        // and no hit test. In FairyGUI under Unity, a click reaches these handlers
                        // only through input on the stage.
                        obj.onClick.Call();
                        PlayerLoop.Step(Frame);
                        return "";
                    }
                case "key":
                    {
                        if (!Enum.TryParse(arg, out KeyCode key)) return "no key " + arg;
                        Input.Press(key);
                        PlayerLoop.Step(Frame);
                        PlayerLoop.Step(Frame);
                        return "";
                    }
                case "type":
                    {
                        int s = arg.IndexOf(' ');
                        GObject obj = Find(s < 0 ? arg : arg.Substring(0, s));
                        if (obj == null) return "no visible object at " + arg;
                        // This sets the text at once. In the player, text reaches an input field
                        // only through typed keys.
                        obj.text = s < 0 ? "" : arg.Substring(s + 1);
                        PlayerLoop.Step(Frame);
                        return "";
                    }
                case "wait":
                    {
                        if (!float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float t)) return "wait takes seconds";
                        PlayerLoop.Run(t, Frame);
                        return "";
                    }
                case "quit": return null;
                default: return "commands: show, click PATH, key NAME, type PATH TEXT, wait SECONDS, quit";
            }
        }

        /// <summary>The visible object at a path of names from the root, e.g. MainMenu/BagBtn.</summary>
        public GObject Find(string path)
        {
            GObject cur = GRoot.inst;
            foreach (string part in path.Split('/'))
            {
                GComponent com = cur as GComponent;
                if (com == null) return null;
                GObject next = null;
                foreach (GObject child in com.GetChildren())
                    if (child.name == part && child.visible) { next = child; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        /// <summary>The visible UI as an indented text tree: name, type, text and controller pages.</summary>
        public string Show()
        {
            var sb = new StringBuilder();
            foreach (GObject child in GRoot.inst.GetChildren()) Dump(child, 0, sb);
            return sb.ToString().TrimEnd('\n');
        }

        static void Dump(GObject obj, int depth, StringBuilder sb)
        {
            if (!obj.visible || !obj.onStage) return;
            sb.Append(' ', depth * 2).Append(obj.name).Append(" (").Append(obj.GetType().Name).Append(')');
            if (!(obj is GComponent) || obj is GButton || obj is GLabel)
                if (!string.IsNullOrEmpty(obj.text)) sb.Append(" \"").Append(obj.text.Replace("\n", "\\n")).Append('"');
            GComponent com = obj as GComponent;
            if (com != null)
                foreach (Controller c in com.Controllers) sb.Append(" [").Append(c.name).Append('=').Append(c.selectedIndex).Append(']');
            sb.Append('\n');
            if (com != null) foreach (GObject child in com.GetChildren()) Dump(child, depth + 1, sb);
        }

        void OnQuit() { quit = true; }

        public void Dispose()
        {
            Application.quitting -= OnQuit;
            server?.Dispose();
            PlayerLoop.Reset();
        }
    }
}
