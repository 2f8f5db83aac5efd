using BrareRio.Core.Api;
using BrareRio.Core.Index;

namespace BrareRio.Linux.Engine;

/// <summary>
/// What leaving an account takes off the synced folder: the files and folders this application put there and the
/// index can vouch for. Everything else is kept.
/// </summary>
public sealed class LocalErase(string root, LocalIndex index, PendingWork work)
{
    private const FileAttributes RecallOnDataAccess = (FileAttributes)0x400000;

    private readonly string _root = Path.GetFullPath(root);

    /// <summary>
    /// Nothing is registered for the synced folder on this platform, so there is nothing to take down. Kept so the
    /// removal has the same shape it has on the other platforms.
    /// </summary>
    public static void Unregister(Guid tenant)
    {
    }

    /// <summary>Nothing is changed on the folder itself on this platform, so there is nothing to give back.</summary>
    public static void Revert(string folder)
    {
    }

    /// <summary>
    /// Removes what this application put there and the index can vouch for, and counts what it left.
    /// Whatever is kept keeps the folder above it, so a file the person added is never removed by tidying around it.
    /// </summary>
    public ErasedReport Run(CancellationToken cancellationToken = default)
    {
        int removed = 0, kept = 0;
        // The synced folder itself is never deleted, only what lies beneath it.
        Folder(string.Empty, ref removed, ref kept, cancellationToken);
        return new ErasedReport(removed, kept);
    }

    private bool Folder(string relative, ref int removed, ref int kept, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        List<FileSystemInfo> entries;

        try
        {
            // The listing is taken whole before anything is deleted. A folder that cannot be
            // listed reports not empty, so every folder above it is kept.
            entries = new DirectoryInfo(LongPath.Under(_root, relative)).EnumerateFileSystemInfos().ToList();
        }
        catch (Exception exception) when (exception is UnauthorizedAccessException or DirectoryNotFoundException or IOException)
        {
            return false;
        }

        var empty = true;
        var junk = new List<FileInfo>();

        foreach (var entry in entries)
        {
            var path = relative.Length == 0 ? entry.Name : $@"{relative}\{entry.Name}";

            // Links are counted as kept and never followed, so nothing outside the tree is reached
            // through them.
            if (DiskScanner.IsLink(entry))
            {
                kept++;
                empty = false;
            }
            else if (entry is DirectoryInfo)
            {
                // A folder goes only when everything beneath it went, the index vouches for it,
                // and the non-recursive delete succeeds. Otherwise it keeps its parent.
                if (Folder(path, ref removed, ref kept, cancellationToken) && Ours(path, EntryKindOf.Folder) && Delete(entry))
                {
                    removed++;
                }
                else
                {
                    empty = false;
                }
            }
            else if (entry is FileInfo file && WindowsLeftovers.Contains(file.Name))
            {
                // These files neither keep the folder nor count as removed or kept.
                junk.Add(file);
            }
            else if (entry is FileInfo regular && Disposable(path, regular) && Delete(regular))
            {
                removed++;
            }
            else
            {
                kept++;
                empty = false;
            }
        }

        // They are deleted only once the folder is otherwise empty and is either the root or ours,
        // so they never hold up a removal on their own. Failures to delete them are ignored.
        if (empty && (relative.Length == 0 || Ours(relative, EntryKindOf.Folder)))
        {
            foreach (var file in junk)
                Delete(file);
        }

        return empty;
    }

    private bool Ours(string path, EntryKindOf kind)
    {
        var entry = index.FindBySyncedPath(path);

        // An entry with pending work is kept, so nothing still waiting to sync is lost.
        return entry is not null
            && entry.Kind == (kind == EntryKindOf.Folder ? EntryKind.Folder : EntryKind.File)
            && entry.SyncState == SyncState.Synced
            && entry.KnownToDisk
            && !work.Holds(entry.EntryId);
    }

    /// <summary>
    /// A file may be removed once it is recorded as ours and it is either offloaded, or matches by size and write time
    /// what the index recorded for a remote item that is still there and unchanged. Anything else is kept.
    /// </summary>
    private bool Disposable(string path, FileInfo file)
    {
        if (!Ours(path, EntryKindOf.File))
        {
            return false;
        }

        var entry = index.FindBySyncedPath(path);

        if (entry is null)
        {
            return false;
        }

        // The file goes if either offline flag is set, or if its size is equal and its write time
        // within one millisecond of what was recorded.
        return (file.Attributes & (RecallOnDataAccess | FileAttributes.Offline)) != 0
            || (entry.RemoteAlive && !entry.RemoteChanged
                && entry.LocalSize == file.Length && entry.LocalMTime is { } local
                && Math.Abs((file.LastWriteTimeUtc - local.UtcDateTime).TotalMilliseconds) < 1);
    }

    private static bool Delete(FileSystemInfo item)
    {
        try
        {
            if (item is DirectoryInfo directory)
            {
                // Non-recursive: a folder that gained an entry since it was listed throws and is
                // kept, never deleted with its contents.
                directory.Delete(false);
            }
            else
            {
                if (item.Attributes.HasFlag(FileAttributes.ReadOnly))
                {
                    item.Attributes &= ~FileAttributes.ReadOnly;
                }

                item.Delete();
            }

            return true;
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            return false;
        }
    }

    private static readonly HashSet<string> WindowsLeftovers = new(StringComparer.OrdinalIgnoreCase)
    {
        "desktop.ini", "Thumbs.db"
    };

    private enum EntryKindOf
    {
        Folder = 0,
        File = 1,
    }
}
