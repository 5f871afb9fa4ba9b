/// <summary>
/// Per-channel switches of the TV platform build; these are the plain defaults.
/// </summary>
public class PlatformConfig
{
    /// <summary>Gift codes are checked locally where the internal platform hides the gift button.</summary>
    public static bool isLocalGiftCode() { return false; }

    /// <summary>The channel offers no cloud save.</summary>
    public static bool isNoServerSaveData() { return false; }

    /// <summary>Keys act on release only.</summary>
    public static bool isOnlyKeyUp() { return false; }

    /// <summary>Payment dialogs start on "no".</summary>
    public static bool isPayDefaultNo() { return false; }

    /// <summary>Payment dialogs show a warning line.</summary>
    public static bool isPayWarning() { return false; }

    /// <summary>The quit dialog starts on "no".</summary>
    public static bool isQuitDefaultNo() { return false; }
}
