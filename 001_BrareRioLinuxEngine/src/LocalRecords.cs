namespace BrareRio.Linux.Engine;

/// <summary>
/// What the ending of an account took off the disk. Reported back so that the message after the deletion can say what
/// was kept, instead of claiming the whole folder went.
/// </summary>
public readonly record struct ErasedReport(int Removed, int Kept);

/// <summary>
/// What an account holds in a synced folder: the bytes and number of files on disk, and what is pinned to stay there.
/// </summary>
public readonly record struct SpaceReport(long HydratedBytes, int Files, long PinnedBytes,
    IReadOnlyList<PinnedItem>? Pinned = null);

/// <summary>
/// One of the account's items pinned to stay on disk, with what it occupies.
/// </summary>
public readonly record struct PinnedItem(string Path, bool Folder, long Bytes);

/// <summary>
/// What releasing the cache's files brought back and what it had to leave in place.
/// </summary>
public readonly record struct FreedReport(long FreedBytes, int Files, int Skipped);
