using BrareRio.Core.Api;
using BrareRio.Core.Index;
using BrareRio.Linux.Engine.CloudFiles;
using BrareRio.Linux.Engine.FullCopy;

namespace BrareRio.Linux.Engine;

/// <summary>
/// Lays the account's tree from the index onto the disk through the placeholders (or the full
/// copy, which fetches files instead): folders first, then what is in them, each laid item
/// settled in the index at its path. What the disk already has is left as it is.
/// </summary>
public sealed class TreeWriter(LocalIndex index, IPlaceholders placeholders)
{
    /// <summary>Goes through every folder from the top and lays what each lacks.</summary>
    public void Lay(CancellationToken cancellationToken) => Walk([(null, string.Empty)], true, cancellationToken);

    /// <summary>Lays only under the folders the index says await it, and into the folders laid now.</summary>
    public void LayMissing(CancellationToken cancellationToken) => Walk(
        index.AwaitingLay()
            .Where(folder => folder.Kind == EntryKind.Root || folder is { ParentId: null, Kind: EntryKind.Folder } || folder is { KnownToDisk: true, SyncedPath: { Length: > 0 } })
            .Select(folder => ((Guid?)folder.EntryId, folder.Kind == EntryKind.Root ? string.Empty : folder.SyncedPath!)),
        false,
        cancellationToken);

    private void Walk(IEnumerable<(Guid? Id, string Path)> start, bool all, CancellationToken cancellationToken)
    {
        var folders = new Queue<(Guid? Id, string Path)>(start);
        while (folders.TryDequeue(out var folder))
        {
            cancellationToken.ThrowIfCancellationRequested();
            foreach (var next in LayChildren(folder.Id, folder.Path, all)) folders.Enqueue(next);
        }
    }

    /// <summary>Lays the children of one folder; returns the folders to go into next.</summary>
    private List<(Guid? Id, string Path)> LayChildren(Guid? parentId, string parentPath, bool all)
    {
        var next = new List<(Guid? Id, string Path)>();
        var laying = new List<(IndexedEntry Entry, PlaceholderSpec Spec)>();
        foreach (var child in index.Children(parentId))
        {
            // The account's root (kept as the folder with no parent) stands for the sync root itself.
            if (child.Kind == EntryKind.Root || child is { ParentId: null, Kind: EntryKind.Folder }) { next.Add((child.EntryId, parentPath)); continue; }
            // Backup roots and the like are not part of the synced tree.
            if (child.Kind is not (EntryKind.File or EntryKind.Folder)) continue;
            // Nothing gone from the account or left out of a full copy.
            if (!child.RemoteAlive || placeholders is CopyLayer copy && copy.Excludes(child)) continue;
            // A name this disk refuses is refused as the disk writer refuses one, and shown among the problems.
            if (WindowsNames.Check(child.Name) is var problem and not NameProblem.None)
            {
                index.SetSyncState(child.EntryId, SyncState.RelayFailed, WindowsNames.ErrorCode(problem));
                continue;
            }
            var path = IndexPaths.Join(parentPath, child.Name);
            if (child.KnownToDisk)
            {
                if (all && child.Kind == EntryKind.Folder) next.Add((child.EntryId, child.SyncedPath ?? path));
                continue;
            }
            // The full copy fetches a file's content rather than laying a placeholder.
            if (child.Kind == EntryKind.File && placeholders is CopyLayer layer)
            {
                if (!layer.Occupied(path)) layer.Fetch(child, path);
                continue;
            }
            laying.Add((child, PlaceholderSpec.For(child)));
        }
        if (laying.Count == 0) return next;
        IReadOnlyList<PlaceholderOutcome> outcomes;
        try { outcomes = placeholders.Create(parentPath, [.. laying.Select(item => item.Spec)]); }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            // This folder waits for a later lay; the rest of the tree goes on.
            Journal.Note("arbre", e.GetType().Name);
            return next;
        }
        foreach (var ((entry, spec), outcome) in laying.Zip(outcomes))
        {
            // A file already standing there is the planner's to judge; a folder there is this one.
            if (!outcome.Created && !(outcome.Existed && spec.IsDirectory)) continue;
            var path = IndexPaths.Join(parentPath, spec.Name);
            index.MarkSynced(entry.EntryId, entry.Revision, entry.ContentHash, path, null, spec.MTime, spec.Size);
            if (spec.IsDirectory) next.Add((entry.EntryId, path));
        }
        return next;
    }
}
