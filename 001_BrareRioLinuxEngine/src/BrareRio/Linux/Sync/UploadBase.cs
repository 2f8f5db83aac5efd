using BrareRio.Core.Index;

namespace BrareRio.Linux.Sync;

/// <summary>
/// The revision an upload is being built on, and whether it is still the
/// one to send.
/// </summary>
internal static class UploadBase
{
    /// <summary>
    /// True when the entry is alive remotely and either not known to disk,
    /// or changed remotely while its content hash differs from the synced one.
    /// </summary>
    public static bool Superseded(IndexedEntry? known)
        => known is not { RemoteAlive: true }
            ? false
            : !known.KnownToDisk
                ? true
                : known.RemoteChanged
                    ? !string.Equals(known.ContentHash, known.SyncedHash, StringComparison.OrdinalIgnoreCase)
                    : false;

    /// <summary>The version an upload should be parented to, when the entry is alive remotely and known to disk.</summary>
    public static Guid? Of(IndexedEntry? known)
        => known is { RemoteAlive: true, KnownToDisk: true }
            ? known.VersionId
            : null;
}
