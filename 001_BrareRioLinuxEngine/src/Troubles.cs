namespace BrareRio.Linux.Engine;

/// <summary>
/// The small reasons the engine parks itself.
///
/// The strings are the contract: the tray finds its words, and whether a
/// trouble looks like the network, by them alone.
/// </summary>
public static class Troubles
{
    /// <summary>The process is not running as the installed package.</summary>
    public const string Unpackaged = "unpackaged";

    /// <summary>Nothing answered on the ID service.</summary>
    public const string Unreachable = "unreachable";

    /// <summary>Something answered too slowly.</summary>
    public const string Timeout = "timeout";

    /// <summary>The browser sign-in failed.</summary>
    public const string SignInFailed = "sign_in_failed";

    /// <summary>The sign-in was refused outright.</summary>
    public const string AccessDenied = "access_denied";

    /// <summary>A different account is already synced on this PC.</summary>
    public const string OtherAccount = "other_account";

    /// <summary>A generic failure.</summary>
    public const string Failed = "failed";

    /// <summary>This PC's session has ended.</summary>
    public const string SessionEnded = "session_ended";

    /// <summary>The sign-in was walked away from.</summary>
    public const string SignInAbandoned = "sign_in_abandoned";

    /// <summary>The account is suspended.</summary>
    public const string AccountSuspended = "account_suspended";

    /// <summary>The drive refuses this PC or its storage.</summary>
    public const string DriveRefused = "drive_refused";

    /// <summary>The synchronization folder is gone.</summary>
    public const string RootMissing = "root_missing";

    /// <summary>The account's synchronization folder belongs to another installation.</summary>
    public const string OtherInstallation = "other_installation";

    /// <summary>The running package is not one of the families we ship.</summary>
    public const string OtherFamily = "other_family";

    /// <summary>True for the troubles that look like the network.</summary>
    public static bool LooksOffline(string trouble) => trouble is Unreachable or Timeout;

    /// <summary>True for the troubles where the retry loop, not the user, is the right answer.</summary>
    public static bool RetriesByItself(string trouble)
        => LooksOffline(trouble) || trouble is AccountSuspended or RootMissing;
}
