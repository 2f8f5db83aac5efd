namespace BrareRio.Linux.Engine;

using System.IO;
using System.Runtime.InteropServices;
using BrareRio.Core.Api;
using BrareRio.Core.Index;

/// <summary>
/// What is here on this PC and what of it is pinned, counted from the file attributes
/// rather than summed from the index, which holds only what has been touched and
/// would say 0 files to a folder holding ninety thousand.
///
/// Everything it totals lives under the managed folder, so no cloud call is needed.
/// What the cloud holds is not counted here.
/// </summary>
public sealed class LocalSpace
{
    /// <summary>
    /// How many pinned items the report lists at most.
    /// </summary>
    public const int MaxPinned = 200;

    /// <summary>only the bit that says the bytes were produced on demand</summary>
    private const FileAttributes RecallOnDataAccess = (FileAttributes)0x0040_0000;

    /// <summary>
    /// only the bit that says the person kept the bytes here on purpose
    /// </summary>
    private const FileAttributes Pinned = (FileAttributes)0x0008_0000;

    private SyncExclusions _exclusions;

    private readonly string _root;

    public LocalSpace(string root, SyncExclusions exclusions)
    {
        _exclusions = exclusions;
        _root = Path.GetFullPath(root);
    }

    /// <summary>
    /// Walks breadth-first from the root. It totals only files whose bytes are here, and it lists
    /// at most MaxPinned topmost pinned items, each sized by the present files beneath it.
    /// </summary>
    public SpaceReport Measure(CancellationToken cancellationToken = default)
    {
        long total = 0;
        long pinned = 0;
        int files = 0;
        List<PinnedItem> tops = new List<PinnedItem>();
        Dictionary<string, long> bytes = new Dictionary<string, long>(StringComparer.Ordinal);

        // Each queued folder carries the path of its topmost pinned ancestor (itself included), or
        // null when nothing above it is pinned.
        Queue<(string Relative, string? PinnedTop)> folders = new Queue<(string, string?)>();

        // A pinned root becomes the single top, with the empty path. Every file below is credited
        // to it, and no pinned child is listed separately.
        bool rootPinned = IsPinned(_root);
        if (rootPinned)
        {
            Top(string.Empty, folder: true);
        }

        folders.Enqueue((string.Empty, rootPinned ? string.Empty : null));

        while (folders.Count > 0)
        {
            // Cancellation is checked once per folder, not per file.
            cancellationToken.ThrowIfCancellationRequested();
            (string relative, string? pinnedTop) = folders.Dequeue();

            foreach (FileSystemInfo child in Children(relative))
            {
                if (_exclusions.Excludes(child.Name) || DiskScanner.IsLink(child))
                {
                    continue;
                }

                // Children passes this through LongPath.Under, which turns '\\' into '/', so the
                // joined form still resolves on disk.
                string childPath = relative.Length == 0 ? child.Name : relative + "\\" + child.Name;
                bool childPinned = child.Attributes.HasFlag(Pinned);

                // Only a pin with no pinned ancestor is listed. Pins nested inside it are folded
                // into the outer one.
                if (pinnedTop == null && childPinned)
                {
                    Top(childPath, child is DirectoryInfo);
                }

                // Once set, the topmost pin's path passes unchanged to every descendant.
                string? pinnedTopBelow = pinnedTop ?? (childPinned ? childPath : null);

                // Folders are queued whatever their attributes, so a folder's state never stops
                // the walk from reaching files beneath it.
                if (child is DirectoryInfo)
                {
                    folders.Enqueue((childPath, pinnedTopBelow));
                    continue;
                }

                // A file whose bytes are produced on demand counts toward neither the total nor
                // any pin.
                if (child is not FileInfo file || !Here(file.Attributes))
                {
                    continue;
                }

                total += file.Length;
                files++;
                // This counts only the file's own pinned bit. A file inside a pinned folder
                // without that bit adds to its top's bytes but not to this figure.
                if (childPinned)
                {
                    pinned += file.Length;
                }

                // A top refused by the MaxPinned cap has no entry in the map, so the files under
                // it are left unsized.
                if (pinnedTopBelow != null && bytes.ContainsKey(pinnedTopBelow))
                {
                    bytes[pinnedTopBelow] += file.Length;
                }
            }
        }

        // Every listed top has a map entry, because Top adds both together.
        List<PinnedItem> items = tops
            .Select(item => item with { Bytes = bytes[item.Path] })
            .OrderBy(item => item.Path, StringComparer.OrdinalIgnoreCase)
            .ToList();

        return new SpaceReport(total, files, pinned, items);

        // Past MaxPinned, a pinned item is neither listed nor sized. Which items make the cut
        // depends on walk order.
        void Top(string path, bool folder)
        {
            if (tops.Count >= MaxPinned)
            {
                return;
            }

            tops.Add(new PinnedItem(path, folder, 0));
            bytes[path] = 0;
        }
    }

    /// <summary>
    /// Whether the operator kept this folder themselves. A folder that cannot be read
    /// counts as not pinned.
    /// </summary>
    private static bool IsPinned(string folder)
    {
        try
        {
            return new DirectoryInfo(folder).Attributes.HasFlag(Pinned);
        }
        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
        {
            return false;
        }
    }

    /// <summary>
    /// Gives back the space of everything here that is not pinned, that verifies against
    /// the recorded state, and that nothing is waiting to send.
    /// </summary>
    public FreedReport Free(LocalIndex index, PendingWork work, IDehydrator dehydrator, CancellationToken cancellationToken = default)
    {
        System.ArgumentNullException.ThrowIfNull(index);
        System.ArgumentNullException.ThrowIfNull(work);
        System.ArgumentNullException.ThrowIfNull(dehydrator);

        long freed = 0;
        int files = 0;
        int skipped = 0;

        foreach ((string path, FileInfo file) in Walk(cancellationToken))
        {
            // A file whose bytes are not here, or that has none, has nothing to give back.
            if (!Here(file.Attributes) || file.Length == 0)
            {
                continue;
            }

            // A pinned file gets no index lookup. The null sends it to the skipped count.
            IndexedEntry? entry = file.Attributes.HasFlag(Pinned) ? null : index.FindBySyncedPath(path);
            if (entry is null || !Safe(entry, file) || work.Holds(entry.EntryId))
            {
                // Pinned, unknown to the index, or still owing work — releasing it
                // could lose it.
                skipped++;
                continue;
            }

            try
            {
                // The length freed is the one read before the call. A false return counts as
                // skipped.
                if (dehydrator.Dehydrate(path))
                {
                    freed += file.Length;
                    files++;
                }
                else
                {
                    skipped++;
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is COMException)
            {
                // A file that is held or refused is skipped and counted rather than fatal.
                skipped++;
            }
        }

        return new FreedReport(freed, files, skipped);
    }

    /// <summary>
    /// Extra checks beyond the recorded state, against what is actually here.
    /// A file that does not match the state is already local content, and
    /// counting it as free space to give back would lose it to the cloud.
    /// </summary>
    private static bool Safe(IndexedEntry entry, FileInfo file)
    {
        if (entry.Kind != EntryKind.File || entry.SyncState != SyncState.Synced || !entry.RemoteAlive || !entry.KnownToDisk || entry.RemoteChanged || entry.PinState == PinState.Pinned)
        {
            return false;
        }

        // A 0.6 ms difference between the times passes, while 1 ms or more refuses. An entry with
        // no recorded time is always refused.
        if (entry.LocalSize != file.Length || entry.LocalMTime is not { } at)
        {
            return false;
        }

        // The recorded time and the one on disk must agree within a millisecond.
        return Math.Abs((file.LastWriteTimeUtc - at.UtcDateTime).TotalMilliseconds) < 1;
    }

    /// <summary>is this file here, not produced on demand</summary>
    private static bool Here(FileAttributes attributes) => (attributes & (RecallOnDataAccess | FileAttributes.Offline)) == 0;

    /// <summary>
    /// The listing is materialised inside the try. A lazy enumeration would throw later, outside
    /// the catch. PathOutsideRootException is an IOException, so it also lands here.
    /// </summary>
    private List<FileSystemInfo> Children(string relative)
    {
        try
        {
            return new DirectoryInfo(LongPath.Under(_root, relative)).EnumerateFileSystemInfos().ToList();
        }
        catch (Exception ex) when (ex is UnauthorizedAccessException || ex is DirectoryNotFoundException || ex is IOException)
        {
            // Something removed mid-walk, unreadable, or outside the root: either way
            // the walk has nothing useful left below this folder.
            return new List<FileSystemInfo>();
        }
    }

    /// <summary>
    /// Lazy, and breadth-first like Measure. It skips exclusions and links, so it never follows a
    /// link into another tree.
    /// </summary>
    private IEnumerable<(string Relative, FileInfo File)> Walk(CancellationToken cancellationToken)
    {
        Queue<string> folders = new Queue<string>();
        folders.Enqueue(string.Empty);

        while (folders.Count > 0)
        {
            cancellationToken.ThrowIfCancellationRequested();
            string relative = folders.Dequeue();

            foreach (FileSystemInfo child in Children(relative))
            {
                if (_exclusions.Excludes(child.Name) || DiskScanner.IsLink(child))
                {
                    continue;
                }

                string childPath = relative.Length == 0 ? child.Name : relative + "\\" + child.Name;
                if (child is DirectoryInfo)
                {
                    folders.Enqueue(childPath);
                }
                else if (child is FileInfo file)
                {
                    yield return (childPath, file);
                }
            }
        }
    }
}
