/*
 * Tells whether the game runs as a Windows player or in the Windows editor.
 */
using UnityEngine;

/// <summary>
/// Small platform helpers.
/// </summary>
public class Util
{
    public static bool IsPlatformWindows()
    {
        return Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor;
    }
}
