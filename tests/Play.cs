using System.IO;
using UnityEngine;

/// <summary>
/// A game started as the host starts it, over its own save folder (optionally seeded with a save
/// JSON), driven by the host's typed commands.
/// </summary>
public sealed class Play : System.IDisposable
{
    public readonly string dir = Path.Combine(Path.GetTempPath(), "play-" + System.Guid.NewGuid().ToString("N"));
    public readonly Host.Game game = new Host.Game();

    public Play(string saveJson = null)
    {
        NewProcess();
        Directory.CreateDirectory(dir);
        Application.persistentDataPath = dir;
        if (saveJson != null) File.WriteAllText(Path.Combine(dir, "savedata.json"), saveJson);
        game.Start();
    }

    /// <summary>
    /// Forgets what a game left in static state (the screens' singletons, testHttp and ServerSaveData
    /// with their server address, the control stack), as a new process of the host would start without it.
    /// </summary>
    static void NewProcess()
    {
        foreach (var t in typeof(GPanelBase).Assembly.GetTypes())
        {
            var f = t.GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            if (f != null && (typeof(GPanelBase).IsAssignableFrom(t) || t == typeof(testHttp) || t == typeof(ServerSaveData))) f.SetValue(null, null);
        }
        UIControlG.controlList.Clear();
        UIControlG.NowShowControlUITV = null;
        UIControlG.NowShowGuideControlUITV = null;
        UIControlG.CanResponseKeyControlUITV = true;
        UIControlG.IsOnGuideControl = false;
        CountryPanel.isFirstOpen = true;
        // One seed for every game, so a test's battles and draws come out the same on each run.
        UnityEngine.Random.InitState(1);
    }

    /// <summary>Passes the test gate with its code, as the player does.</summary>
    public void Login()
    {
        Do("type TestLoginPanel/input/title 335566", "click TestLoginPanel/SureBtn", "wait 1");
    }

    /// <summary>Runs host commands, one a line; returns what the last one printed.</summary>
    public string Do(params string[] commands)
    {
        string output = "";
        foreach (string c in commands) output = game.Run(c);
        return output;
    }

    public string Show() { return game.Show(); }

    public void Dispose()
    {
        game.Dispose();
        Application.persistentDataPath = null;
        Directory.Delete(dir, true);
    }
}
