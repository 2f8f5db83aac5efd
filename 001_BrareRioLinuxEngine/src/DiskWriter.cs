using System.Globalization;
using System.Runtime.InteropServices;
using BrareRio.Core.Api;
using BrareRio.Core.Engine;
using BrareRio.Core.Index;
using BrareRio.Linux.Engine.CloudFiles;
using BrareRio.Linux.Engine.FullCopy;

namespace BrareRio.Linux.Engine;

/// <summary>The only place that writes to the user's folder. <see cref="DiskScanner"/> reads it;
/// this puts things on it – a link laid or rewritten, an item moved, removed or set aside – and
/// records the result in the index and the activity log.
///
/// A folder is only deleted when it is empty, so nothing inside it is lost; one that still holds
/// anything is left for a later pass. A copy in conflict is set aside under a new name, never
/// deleted.</summary>
public sealed class DiskWriter
{
    private readonly LocalIndex _index;
    private readonly DiskScanner _scanner;
    private readonly IPlaceholders _placeholders;
    private readonly Action<ActivityRecord>? _recorded;

    /// <summary>The longest name one item may have.</summary>
    public const int MaxName = 255;

    private readonly string _device;
    private readonly Func<DateTimeOffset> _now;

    // HRESULT 0x80070020 and 0x80070021 – somebody has the file open or locked.
    internal const int SharingViolation = unchecked((int)0x80070020);
    internal const int LockViolation = unchecked((int)0x80070021);

    /// <param name="device">The device name that goes into the names of set-aside copies; the
    /// machine's name when none is given.</param>
    public DiskWriter(LocalIndex index, DiskScanner scanner, IPlaceholders placeholders,
                      string? device = null, Func<DateTimeOffset>? now = null, Action<ActivityRecord>? recorded = null)
    {
        _index = index;
        _scanner = scanner;
        _placeholders = placeholders;
        _recorded = recorded;
        // Characters a file name refuses become dashes: on Linux, "a/b" becomes "a-b".
        _device = Clean(device ?? Environment.MachineName);
        _now = now ?? (() => DateTimeOffset.Now);
    }

    /// <summary>A row whose item changed on the account: the link is rewritten with what the
    /// account holds and the row settles again.</summary>
    public DiskOutcome Refresh(IndexedEntry entry)
    {
        ArgumentNullException.ThrowIfNull(entry);
        var path = entry.SyncedPath;
        // A row with no synced path is refused without touching the index or the log. An empty
        // path passes on, but it never takes the restore branch.
        if (path is null) return DiskOutcome.Refused;

        // Gone from the disk and still wanted: the link is laid again under its name.
        if (entry.Kind == EntryKind.File && path.Length > 0 && !_scanner.Occupied(path))
            return Restore(entry, path);

        // The full copy has no link to rewrite: it fetches the file instead.
        if (_placeholders is CopyLayer layer && entry.Kind == EntryKind.File)
        {
            layer.Fetch(entry, path);
            return DiskOutcome.Done;
        }

        // The busy filter must stay ahead of the disk one: a sharing or lock IOException also
        // matches IsDisk, and in the wrong order the row would be refused instead of held. The
        // same order is kept in every try below.
        try
        {
            // Its content is what the account holds. The size and the time are the account's too.
            _placeholders.Update(path, PlaceholderSpec.For(entry), dehydrate: true);
        }
        catch (Exception e) when (IsBusy(e)) { return Hold(entry, "file_in_use"); }
        catch (Exception e) when (IsDisk(e))
        {
            return Refuse(entry, Name(e), ActivityKind.Updated, path);
        }

        // Only a file takes the account's size. A folder keeps the size it has locally.
        _index.MarkSynced(entry.EntryId, entry.Revision, entry.ContentHash, path, entry.LocalFileId,
            entry.RemoteMTime, entry.Kind == EntryKind.File ? entry.Size : entry.LocalSize);
        Record(entry, ActivityKind.Updated, ActivityDirection.Down, path);
        return DiskOutcome.Done;
    }

    /// <summary>A file removed from the disk while the account still has it: its link is laid
    /// again under the same name and the row settles against it.</summary>
    private DiskOutcome Restore(IndexedEntry entry, string path)
    {
        // The path is split at the last backslash: "a\b\c.txt" gives parent "a\b" and name
        // "c.txt". A path with no backslash has an empty parent and is itself the name.
        var cut = path.LastIndexOf('\\');
        var parent = cut < 0 ? string.Empty : path[..cut];
        var name = cut < 0 ? path : path[(cut + 1)..];

        // A name the disk cannot hold is refused rather than laid.
        var problem = WindowsNames.Check(name);
        // ErrorCode may give no code for a problem, and then "disk_error" is stored.
        if (problem != NameProblem.None)
            return Refuse(entry, WindowsNames.ErrorCode(problem) ?? "disk_error", ActivityKind.Updated, path);

        // A parent folder that is gone waits for a later pass.
        if (parent.Length > 0 && !_scanner.Occupied(parent)) return Hold(entry, "parent_missing");

        // The full copy fetches the file itself.
        if (_placeholders is CopyLayer layer)
        {
            layer.Fetch(entry, path);
            return DiskOutcome.Done;
        }

        var spec = PlaceholderSpec.For(entry) with { Name = name };
        PlaceholderOutcome outcome;
        try
        {
            // One spec is sent, so exactly one outcome is expected. Any other count returns Busy
            // and leaves the row as it was.
            if (_placeholders.Create(parent, new[] { spec }) is not [var only]) return DiskOutcome.Busy;
            outcome = only;
        }
        catch (Exception e) when (IsBusy(e)) { return Hold(entry, "file_in_use"); }
        catch (Exception e) when (IsDisk(e))
        {
            return Refuse(entry, Name(e), ActivityKind.Updated, path);
        }

        // Somebody wrote that name in the meantime. Their file is theirs: this row is looked at
        // again in the next pass against what is actually there.
        if (outcome.Existed) return DiskOutcome.Busy;
        if (outcome.Failed) return Refuse(entry, outcome.ErrorCode, ActivityKind.Updated, path);

        _index.MarkSynced(entry.EntryId, entry.Revision, entry.ContentHash, path, null, spec.MTime, spec.Size);
        Record(entry, ActivityKind.Updated, ActivityDirection.Down, path);
        return DiskOutcome.Done;
    }

    /// <summary>Rewrites the link at that path with what the account holds and settles the row
    /// against the account.</summary>
    public DiskOutcome Rewrite(IndexedEntry entry, string path)
    {
        ArgumentNullException.ThrowIfNull(entry);
        ArgumentException.ThrowIfNullOrEmpty(path);
        try { _placeholders.Update(path, PlaceholderSpec.For(entry), dehydrate: true); }
        catch (Exception e) when (IsBusy(e)) { return Hold(entry, "file_in_use"); }
        catch (Exception e) when (IsDisk(e))
        {
            return Refuse(entry, Name(e), ActivityKind.Updated, path);
        }
        // The account's size and time now describe the content.
        _index.MarkSynced(entry.EntryId, entry.Revision, entry.ContentHash, path, entry.LocalFileId,
            entry.RemoteMTime, entry.Kind == EntryKind.File ? entry.Size : entry.LocalSize);
        return DiskOutcome.Done;
    }

    /// <summary>What is on the disk under that path, as the provider sees it; null when it cannot
    /// be read.</summary>
    public FileIdentity? IdentityOf(string relativePath)
    {
        // Null means unknown, not absent. A file held open is an IOException too, so it also ends
        // here as null.
        try { return _placeholders.IdentityOf(relativePath); }
        catch (Exception e) when (IsDisk(e)) { /* unknown for now; a later read tells */ }
        return null;
    }

    /// <summary>
    /// Moves the synced copy to the account's path, logs it as a rename or a relocation, and
    /// settles the row there.
    /// </summary>
    public DiskOutcome Move(IndexedEntry entry)
    {
        ArgumentNullException.ThrowIfNull(entry);
        var from = entry.SyncedPath;
        var to = entry.RemotePath;
        if (from is null || to is null || to.Length == 0) return DiskOutcome.Refused;
        // If the path is unchanged, nothing moves on the disk and nothing is logged; only the row
        // is settled.
        if (string.Equals(from, to, StringComparison.Ordinal))
            return Settle(entry, to);

        // Both paths are resolved under the root; one that leaves it is refused.
        string src, dst;
        // A path that escapes the root is logged as a refused relocation under "outside_root".
        try { src = LongPath.Under(_scanner.Root, from); dst = LongPath.Under(_scanner.Root, to); }
        catch (PathOutsideRootException e)
        {
            return Refuse(entry, Name(e), ActivityKind.Relocated, from);
        }

        // A destination whose parent is missing waits for a later pass under that reason.
        var parent = Path.GetDirectoryName(dst);
        // This is checked before moving, so a missing destination folder is held rather than
        // thrown by Move.
        if (parent is { Length: > 0 } && !Directory.Exists(parent)) return Hold(entry, "parent_missing");

        try
        {
            // A full copy moves through its own store.
            switch (_placeholders)
            {
                case CopyLayer copies:
                    if (!copies.Root.Move(from, to)) return DiskOutcome.Busy;
                    break;
                case { } when Directory.Exists(src):
                    Directory.Move(src, dst);
                    break;
                case { } when File.Exists(src):
                    File.Move(src, dst);
                    break;
                default:
                    // The source is not there as expected – somebody already moved or removed it. The
                    // next pass sees the real state; refusing the whole pass would be worse.
                    return DiskOutcome.Busy;
            }
        }
        catch (DirectoryNotFoundException) when (_placeholders is CopyLayer)
        {
            // This applies only to the full copy. Elsewhere DirectoryNotFoundException, being an
            // IOException, reaches the disk filter and is refused as "disk_error".
            return Hold(entry, "parent_missing");
        }
        catch (Exception e) when (IsBusy(e)) { return Hold(entry, "file_in_use"); }
        catch (Exception e) when (IsDisk(e))
        {
            return Refuse(entry, Name(e), ActivityKind.Relocated, from);
        }

        // Parents are compared ignoring case. "a\b.txt" to "a\c.txt" is Renamed; "a\b.txt" to
        // "d\b.txt" is Relocated.
        var kind = string.Equals(IndexPaths.Parent(from), IndexPaths.Parent(to), StringComparison.OrdinalIgnoreCase)
            ? ActivityKind.Renamed : ActivityKind.Relocated;
        Record(entry, kind, ActivityDirection.Down, to);
        return Settle(entry, to);
    }

    /// <summary>Moves the copy found at <paramref name="from"/> back to the path the row is synced
    /// at. No account change is involved. A name already taken there is refused.</summary>
    public DiskOutcome PutBack(IndexedEntry entry, string from)
    {
        ArgumentNullException.ThrowIfNull(entry);
        ArgumentException.ThrowIfNullOrEmpty(from);
        var to = entry.SyncedPath;
        if (to is null || to.Length == 0) return DiskOutcome.Refused;
        try
        {
            var src = LongPath.Under(_scanner.Root, from);
            var dst = LongPath.Under(_scanner.Root, to);
            // An occupied destination is never overwritten. The row goes to RelayFailed with
            // "name_taken".
            if (_scanner.Occupied(to)) return Refuse(entry, "name_taken", ActivityKind.Relocated, from);
            switch (_placeholders)
            {
                case CopyLayer copies:
                    if (!copies.Root.Move(from, to)) return DiskOutcome.Busy;
                    break;
                case { } when Directory.Exists(src): Directory.Move(src, dst); break;
                case { } when File.Exists(src): File.Move(src, dst); break;
                default: return DiskOutcome.Busy;
            }
        }
        catch (Exception e) when (IsBusy(e)) { return Hold(entry, "file_in_use"); }
        catch (Exception e) when (IsDisk(e))
        {
            return Refuse(entry, Name(e), ActivityKind.Relocated, from);
        }
        // The account never moved: the row is synced again.
        _index.SetSyncState(entry.EntryId, SyncState.Synced, null);
        Record(entry, ActivityKind.Relocated, ActivityDirection.Down, to);
        return DiskOutcome.Done;
    }

    /// <summary>An entry gone from the account: its copy leaves the disk and the row goes. A
    /// folder that still holds anything stays for a later pass.</summary>
    public DiskOutcome Remove(IndexedEntry entry)
    {
        ArgumentNullException.ThrowIfNull(entry);
        var path = entry.SyncedPath;
        // Nothing was ever laid, so only the row goes and no activity is recorded.
        if (path is null) { _index.Forget(entry.EntryId); return DiskOutcome.Done; }

        try
        {
            var full = LongPath.Under(_scanner.Root, path);
            // When neither a folder nor a file is at the path, no case matches and the row is
            // still forgotten. Already gone counts as removed.
            switch (_placeholders)
            {
                case CopyLayer copies:
                    if (path.Length == 0) return DiskOutcome.Busy; // the layer's root itself is not a removal
                    switch (copies.Root.Remove(path))
                    {
                        case Removal.NotEmpty:
                            // Something still inside: the folder stays.
                            return DiskOutcome.Busy;
                        case Removal.Removed:
                        case Removal.Absent:
                        default:
                            // Gone either way; Absent means already not there, which
                            // is what was asked.
                            break;
                    }
                    break;
                case { } when path.Length == 0:
                    return DiskOutcome.Busy; // the sync root itself is not a removal
                // If something lands between the emptiness check and the delete, the non-recursive
                // delete throws an IOException and the row is refused, not emptied.
                case { } when Directory.Exists(full):
                    // Only an empty folder is deleted.
                    if (Directory.EnumerateFileSystemEntries(full).Any()) return DiskOutcome.Busy;
                    Directory.Delete(full, recursive: false);
                    break;
                case { } when File.Exists(full):
                    File.Delete(full);
                    break;
            }
        }
        catch (Exception e) when (IsBusy(e)) { return Hold(entry, "file_in_use"); }
        catch (Exception e) when (IsDisk(e))
        {
            return Refuse(entry, Name(e), ActivityKind.Removed, path);
        }

        _index.Forget(entry.EntryId);
        Record(entry, ActivityKind.Removed, ActivityDirection.Down, path);
        return DiskOutcome.Done;
    }

    /// <summary>Both sides changed, or nothing on the account matches what is here any more. The
    /// disk's copy is set aside under a conflict name, released from the account, and the row is
    /// marked as a conflict; then the account's copy is laid at its own name.</summary>
    public DiskOutcome Separate(IndexedEntry entry, DiskItem disk)
    {
        ArgumentNullException.ThrowIfNull(entry);
        ArgumentNullException.ThrowIfNull(disk);
        // The set-aside name is fixed before the move. A file already under that name makes
        // File.Move throw rather than overwrite it.
        var destination = Aside(disk.Path);
        try
        {
            var from = LongPath.Under(_scanner.Root, disk.Path);
            var to = LongPath.Under(_scanner.Root, destination);
            switch (_placeholders)
            {
                case CopyLayer copies:
                    if (!copies.Root.Move(disk.Path, destination)) return DiskOutcome.Busy;
                    break;
                case { } when Directory.Exists(from):
                    Directory.Move(from, to);
                    break;
                case { } when File.Exists(from):
                    File.Move(from, to, overwrite: false);
                    break;
                default:
                    return DiskOutcome.Busy;
            }
        }
        catch (Exception e) when (IsBusy(e)) { return Hold(entry, "file_in_use"); }
        catch (Exception e) when (IsDisk(e))
        {
            return Refuse(entry, Name(e), ActivityKind.Setaside, disk.Path);
        }

        // The set-aside copy no longer belongs to the account.
        if (disk is { IsDirectory: false, OnDisk: true }) try { _placeholders.Disown(destination); } catch (Exception e) when (IsDisk(e)) { }
        // Disowning runs only for a file present on the disk. A disk failure there is ignored, and
        // the conflict is still recorded.
        _index.ClearSynced(entry.EntryId);
        _index.SetSyncState(entry.EntryId, SyncState.Conflict, "conflict");
        Record(entry, ActivityKind.Setaside, ActivityDirection.Conflict, disk.Path);

        // The set-aside above has freed the original name. Whatever happens here, Separate still
        // reports Done.
        LayServersCopy(entry);

        return DiskOutcome.Done;
    }

    /// <summary>Lays the account's copy of a file at its own path once that name is free, and
    /// settles the entry against it. Anything that stands in the way leaves it for a later
    /// pass.</summary>
    private void LayServersCopy(IndexedEntry entry)
    {
        // Only a file still alive on the account with a non-empty path is laid.
        if (entry is not { Kind: EntryKind.File, RemoteAlive: true } || entry.RemotePath is not { Length: > 0 } path)
            return;
        var cut = path.LastIndexOf('\\');
        var parent = cut < 0 ? string.Empty : path[..cut];
        var name = cut < 0 ? path : path[(cut + 1)..];
        // Nothing is laid under a name the check refuses, into a missing parent, or over
        // something that already stands there.
        if (WindowsNames.Check(name) != NameProblem.None
            || parent.Length > 0 && !_scanner.Occupied(parent) || _scanner.Occupied(path))
            return;
        // The full copy fetches the file itself.
        if (_placeholders is CopyLayer layer) { layer.Fetch(entry, path); return; }
        var spec = PlaceholderSpec.For(entry) with { Name = name };
        try
        {
            var outcome = _placeholders.Create(parent, new[] { spec });
            // Anything but a single Created outcome leaves the row marked as a conflict for a
            // later pass.
            if (outcome is not [{ Created: true }]) return;
        }
        catch (Exception e) when (IsBusy(e) || IsDisk(e)) { return; }
        _index.MarkSynced(entry.EntryId, entry.Revision, entry.ContentHash, path, null, spec.MTime, spec.Size);
    }

    /// <summary>The name an item is set aside under: its stem, then the device and the local
    /// time, then its extension, with the stem shortened so the name fits.</summary>
    public string Aside(string relativePath)
    {
        ArgumentNullException.ThrowIfNull(relativePath);
        var parent = IndexPaths.Parent(relativePath);
        var stem = IndexPaths.Stem(relativePath);
        var extension = IndexPaths.Extension(relativePath);

        // The invariant culture keeps the stamp the same under any locale: 14:05 local time is
        // written as "14h05".
        var stamp = _now().ToLocalTime().ToString("yyyy-MM-dd HH'h'mm", CultureInfo.InvariantCulture);
        var tail = $" (conflit {_device} {stamp}){extension}";
        // With a 40-character tail, a 250-character stem is cut to 215, giving exactly 255. At
        // least one character of the stem is always kept.
        if (stem.Length + tail.Length > MaxName) stem = stem[..Math.Max(1, MaxName - tail.Length)];
        var name = stem + tail;
        return parent.Length == 0 ? name : parent + "\\" + name;
    }

    /// <summary>Settles a row at its new path after a move. A folder's descendants are rebased
    /// from its old synced path to the new one.</summary>
    private DiskOutcome Settle(IndexedEntry entry, string path)
    {
        // When the content changed on the account meanwhile, the row keeps the synced revision
        // and hash: a move never brings content, and the change is left for the next pass.
        var kept = entry.RemoteChanged
            && !string.Equals(entry.ContentHash, entry.SyncedHash, StringComparison.OrdinalIgnoreCase);
        // When kept, SyncedRevision must have a value, or .Value throws and the whole pass fails.
        // The local time and size are stored because a move leaves the disk content as it was.
        _index.MarkSynced(entry.EntryId,
            kept ? entry.SyncedRevision!.Value : entry.Revision,
            kept ? entry.SyncedHash : entry.ContentHash,
            path, entry.LocalFileId, entry.LocalMTime, entry.LocalSize);

        // The entry still carries the old synced path, which is the prefix the descendants are
        // rebased from.
        if (entry is { Kind: EntryKind.Folder, SyncedPath: { Length: > 0 } from })
            _index.RebaseSynced(from, path);
        return DiskOutcome.Done;
    }

    private DiskOutcome Hold(IndexedEntry entry, string code)
    {
        _index.SetSyncState(entry.EntryId, SyncState.Conflict, code);
        return DiskOutcome.Busy;
    }

    private DiskOutcome Refuse(IndexedEntry entry, string code, ActivityKind kind, string path)
    {
        _index.SetSyncState(entry.EntryId, SyncState.RelayFailed, code);
        Record(entry, kind, ActivityDirection.Down, path, code);
        return DiskOutcome.Refused;
    }

    private void Record(IndexedEntry entry, ActivityKind kind, ActivityDirection direction, string path,
                        string? failure = null)
    {
        // With no listener, no record is built.
        if (_recorded is null) return;
        try
        {
            // A listener that throws anything but OutOfMemoryException is ignored.
            _recorded(new ActivityRecord
            {
                At = _now(), Direction = direction, Kind = kind,
                EntryId = entry.EntryId, Name = entry.Name, Path = path,
                Size = entry.Kind == EntryKind.File ? entry.Size : null,
                Succeeded = failure is null, Code = failure,
            });
        }
        catch (Exception e) when (e is not OutOfMemoryException) { /* the log never breaks the pass */ }
    }

    /// <summary>Somebody holds the file open or locked. The next pass is the one that decides.</summary>
    private static bool IsBusy(Exception e) => e switch
    {
        COMException { HResult: SharingViolation or LockViolation } => true,
        IOException { HResult: SharingViolation or LockViolation } => true,
        _ => false,
    };

    /// <summary>The things a run of this pass may end as normally. Anything else propagates and
    /// the whole pass fails, which is right: a bug should not be quietly relabelled per row.</summary>
    private static bool IsDisk(Exception e) => e is COMException or IOException or UnauthorizedAccessException or NotSupportedException;

    /// <summary>The code the row and the activity log carry for a disk failure.</summary>
    private static string Name(Exception e) => e switch
    {
        PathOutsideRootException => "outside_root",
        UnauthorizedAccessException => "access_denied",
        COMException c => $"placeholder_0x{c.HResult:x8}",
        _ => "disk_error",
    };

    /// <summary>A device name goes into file names: anything a file name does not accept is
    /// replaced by a dash.</summary>
    private static string Clean(string value) =>
        new(value.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '-' : c).ToArray());
}
