// Stand-in for UnityEngine.Application and RuntimePlatform: the game's folders and the platform it runs on.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string root, saveDir;

        /// <summary>The project root: GAME_ROOT, else the first folder holding "Resources", walking up from
        /// the current directory, then from the program's directory.</summary>
        public static string dataPath
        {
            get
            {
                if (root == null) root = Environment.GetEnvironmentVariable("GAME_ROOT") ?? FindRoot(Environment.CurrentDirectory) ?? FindRoot(AppContext.BaseDirectory) ?? Environment.CurrentDirectory;
                return root;
            }
        }

        static string FindRoot(string dir)
        {
            for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "Resources"))) return d.FullName;
            return null;
        }

        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }

        /// <summary>The save folder: set here, else GAME_SAVE_DIR, else a folder under local application data.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = saveDir ?? Environment.GetEnvironmentVariable("GAME_SAVE_DIR")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GameSave");
                Directory.CreateDirectory(dir);
                return dir;
            }
            set { saveDir = value; }
        }

        /// <summary>The platform the game runs on: the desktop player of this OS, unless set.</summary>
        public static RuntimePlatform platform { get; set; } =
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        /// <summary>Raised by Quit; the host ends the game on it.</summary>
        public static event Action quitting;
        public static void Quit() { if (quitting != null) quitting(); }
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, Android = 11, LinuxPlayer = 13,
    }
}
