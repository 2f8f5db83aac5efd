namespace BrareRio.Linux.Engine;

/// A folder as Settings asks for it: its id, its name for the host to show, how it stands, and how much it weighs.
public sealed record SyncedFolder(Guid Id, string Name, bool Checked, bool Inherited, bool HasFolders, long Bytes, int Files);

/// What sync is doing, on one line, and why where that needs saying.
public enum SyncActivity { SignedOut, UpToDate, Working, Paused, Offline, Error }

/// What a piece of work filed in the IPC queue carries: whatever its kind needs and nothing else.
public sealed record WorkPayload
{
    /// the local file at issue, for the kinds that take one.
    public string? Path { get; init; }

    /// the remote id taking the object, for move, attach and replace.
    public string? Target { get; init; }
}
