namespace BrareRio.Linux.Engine;

using BrareRio.Core.Api;
using BrareRio.Core.Index;

/// Fixes the index once the operating system has already made a rename.
/// The path recorded is a FS path, not a display path;
/// the caller supplies the SyncPath it derived from the operating system rename.
internal static class MovedHere
{
    /// <summary>
    /// Where it sits is already where it was renamed to; recording anything else means
    /// a change the disk does not hold.
    /// </summary>
    public static void Agree(LocalIndex index, IndexedEntry before, string path)
    {
        ArgumentNullException.ThrowIfNull(index);
        ArgumentNullException.ThrowIfNull(before);
        ArgumentNullException.ThrowIfNull(path);

        // An entry never seen on disk, or no longer in the index, is left untouched.
        if (!before.KnownToDisk || index.Find(before.EntryId) is not { } entry)
        {
            return;
        }

        // When the remote changed and the content differs from what was last synced, the last
        // synced revision is kept so the remote change still counts as pending. SyncedRevision is
        // assumed set in that case.
        bool changed = before.RemoteChanged && !string.Equals(before.ContentHash, before.SyncedHash, StringComparison.OrdinalIgnoreCase);
        index.MarkSynced(
            entry.EntryId,
            changed ? before.SyncedRevision!.Value : entry.Revision,
            before.SyncedHash,
            path,
            entry.LocalFileId,
            before.LocalMTime,
            before.LocalSize);

        // A folder's descendants are rebased from the old synced path to the new one. An empty
        // path on either side skips this.
        if (before is { Kind: EntryKind.Folder, SyncedPath: { Length: > 0 } from } && path.Length > 0)
        {
            index.RebaseSynced(from, path);
        }
    }
}
