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
        Directory.CreateDirectory(dir);
        Application.persistentDataPath = dir;
        if (saveJson != null) File.WriteAllText(Path.Combine(dir, "savedata.json"), saveJson);
        game.Start();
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
