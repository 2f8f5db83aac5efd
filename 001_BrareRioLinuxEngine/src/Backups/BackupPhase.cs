namespace BrareRio.Linux.Engine.Backups;

/// <summary>What a backup is doing now; the page shows it in lower case ("idle", "scanning").</summary>
public enum BackupPhase
{
    /// <summary>Between runs: everything found was sent, or waits for the next one.</summary>
    Idle,
    /// <summary>Walking the folder to find what is new or changed.</summary>
    Scanning,
    /// <summary>Sending what the scan found.</summary>
    Uploading,
    /// <summary>Turned off by the user.</summary>
    Paused,
}

/// <summary>Whether an item is still in a folder: yes, no, or it could not be told.</summary>
public enum Presence { Present, Absent, Unknown }
