namespace BrareRio.Linux.Engine.Explorer;

/// <summary>What the file manager's menu asks of one item.</summary>
public enum ExplorerVerb
{
    /// <summary>Puts the item's share link on the clipboard.</summary>
    ShareLink,

    /// <summary>Opens the item on the drive's page.</summary>
    ViewOnline,

    /// <summary>Opens the versions of a file on the drive's page.</summary>
    Versions,
}

/// <summary>The state of the account when a verb is asked.</summary>
public enum ExplorerReadiness
{
    Ready,
    SignedOut,
    Offline,
    Suspended,
    /// <summary>The account did not come up within the wait.</summary>
    TimedOut,
}
