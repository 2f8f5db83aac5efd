using BrareRio.Core.Api;
using BrareRio.Core.Index;

namespace BrareRio.Linux.Engine.FullCopy;

/// <summary>
/// Le retrait d'un répertoire décoché hors de la copie.
///
/// Rien n'est effacé localement tant que le serveur n'a pas tout ce que le dossier contient, ni
/// tant que du travail en attente touche l'une de ses entrées. Les fichiers partent d'abord, mis
/// de côté puis effacés ; les dossiers ensuite, les plus profonds en premier.
/// </summary>
public sealed class CopyRemoval(
    LocalIndex index,
    PendingWork work,
    DiskScanner scanner,
    ConfinedRoot root,
    Func<string, string> aside,
    Action<ActivityRecord>? recorded = null,
    Func<DateTimeOffset>? now = null)
{
    /// <summary>
    /// Bounds both the index walk in Subtree and the disk walk in Unsent.
    /// </summary>
    private const int MaxDepth = 512;

    private readonly LocalIndex _index = index;

    private readonly PendingWork _work = work;

    private readonly DiskScanner _scanner = scanner;

    private readonly ConfinedRoot _root = root;

    private readonly Func<string, string> _aside = aside;

    private readonly Action<ActivityRecord>? _recorded = recorded;

    private readonly Func<DateTimeOffset> _now = now ?? (() => DateTimeOffset.UtcNow);

    /// <summary>
    /// Avance le retrait du dossier, ou dit qu'il doit attendre.
    /// </summary>
    public RemovalState Remove(Guid folderId, CancellationToken cancellationToken = default)
    {
        var folder = _index.Find(folderId);
        // A folder that is missing from the index, or is not a folder, has nothing to remove.
        if (folder is null || folder.Kind != EntryKind.Folder)
            return RemovalState.Done;

        var subtree = Subtree(folder);
        var known = subtree.Where(e => e.KnownToDisk).ToList();
        if (known.Count == 0) return RemovalState.Done;
        // Pending work on any entry in the subtree holds the removal, even for entries not on
        // disk.
        if (subtree.Any(e => _work.Holds(e.EntryId))) return RemovalState.Waiting;

        // Ce que l'utilisateur a mis ou changé et que le serveur n'a pas encore retient le retrait.
        if (folder.SyncedPath is { Length: > 0 } folderPath && Unsent(folderPath, cancellationToken))
            return RemovalState.Waiting;

        try
        {
            // Les fichiers d'abord : le dossier ne part que vidé.
            foreach (var file in known.Where(e => e.Kind == EntryKind.File))
            {
                cancellationToken.ThrowIfCancellationRequested();
                // One file that cannot be taken off stops this pass. The folders stay until a
                // later call.
                if (!TakeOff(file)) return RemovalState.Waiting;
            }

            // Les plus profonds d'abord, pour que chaque dossier soit vide quand on l'enlève.
            foreach (var clean in known.Where(e => e.Kind == EntryKind.Folder)
                .OrderByDescending(e => e.SyncedPath?.Length ?? 0))
            {
                if (clean.SyncedPath is not { Length: > 0 } path) continue;
                // A folder that is still not empty keeps its synced state, so a later call finds
                // it again.
                if (_root.Remove(path) != Removal.NotEmpty)
                    _index.ClearSynced(clean.EntryId);
            }
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            // Disk errors never fail the removal. They only postpone it.
            Journal.Note("copie", "retrait différé : " + exception.GetType().Name);
            return RemovalState.Waiting;
        }
        return RemovalState.Done;
    }

    /// <summary>
    /// Le dossier contient-il une entrée que le serveur n'a pas, ou un répertoire qu'on ne peut lire ?
    /// </summary>
    private bool Unsent(string top, CancellationToken cancellationToken)
    {
        // Le même filtre que le scanner : ce que le scanner ignore n'existe pas au serveur.
        var twins = new CaseTwins(_index, _scanner, _scanner.Exclusions);
        var pending = new Queue<(string Path, int Depth)>();
        pending.Enqueue((top, 0));
        while (pending.Count > 0)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var (directory, depth) = pending.Dequeue();
            IEnumerable<FileSystemInfo> entries;
            try
            {
                // ToList makes the enumeration run inside the try, so errors while listing are
                // caught here.
                entries = new DirectoryInfo(LongPath.Under(_scanner.Root, directory))
                    .EnumerateFileSystemInfos().ToList();
            }
            catch (DirectoryNotFoundException) { continue; }
            catch (Exception exception) when (exception is UnauthorizedAccessException or IOException)
            {
                // A directory that cannot be read may hold unsent content, so it holds the
                // removal.
                return true;
            }

            foreach (var disk in entries)
            {
                if (_scanner.Exclusions.Excludes(disk.Name) || DiskScanner.IsLink(disk)
                    || DiskScanner.Unsupported(disk.Name)) continue;
                var relative = IndexPaths.Join(directory, disk.Name);
                // Entries refused as case twins are skipped, in the same way as the scanner skips
                // them.
                if (twins.Refusing(relative) != null) continue;

                var synced = _index.FindBySyncedPath(relative);
                // The index path must match exactly, by ordinal comparison. "Docs/a.txt" on disk
                // against "docs/a.txt" in the index counts as unsent.
                if (synced is null || !string.Equals(synced.SyncedPath, relative, StringComparison.Ordinal))
                    return true;
                if (disk is DirectoryInfo)
                {
                    if (depth < MaxDepth) pending.Enqueue((relative, depth + 1));
                }
                else if (!Untouched(synced, (FileInfo)disk))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Enlève un fichier sans risquer sa modification : il est d'abord déplacé hors de l'arbre, et
    /// ne s'efface que s'il est toujours celui qui a été déplacé. Un contenu changé entre-temps est
    /// remis en place.
    /// </summary>
    private bool TakeOff(IndexedEntry file)
    {
        if (file.SyncedPath is not { Length: > 0 } path) return true;
        // The parked name depends only on the entry id, so a file left parked by an interrupted
        // pass is found again.
        var name = "retrait-" + file.EntryId.ToString("N");
        var parked = IndexPaths.Join(".miritia-partial", name);
        _root.CreateFolder(".miritia-partial");

        // A file still parked from an earlier pass is put back first. If one was there, this pass
        // waits.
        if (!PutBack(file, name, parked, path)) return false;
        // If nothing could be moved, the file is treated as already gone.
        if (!_root.Move(path, parked)) { _index.ClearSynced(file.EntryId); return true; }
        // The check runs after the move, so a write that landed before the move is still seen.
        if (Untouched(file, new FileInfo(LongPath.Under(_root.Root, parked))))
        {
            _index.ClearSynced(file.EntryId);
            _root.DeletePartial(name);
            return true;
        }
        PutBack(file, name, parked, path);
        return false;
    }

    /// <summary>
    /// Remet à sa place un fichier mis de côté ; vrai s'il n'y avait rien à remettre. Si le
    /// renommage retour est empêché, le contenu est gardé à part et signalé comme conflit.
    /// </summary>
    private bool PutBack(IndexedEntry file, string partial, string parked, string path)
    {
        // Returns true only when no parked file was there to move back. Other IO errors keep the
        // content aside as a conflict. Path escapes and a missing directory propagate to the
        // caller.
        try { return !_root.Move(parked, path); }
        catch (Exception exception) when (exception is IOException
            && exception is not PathOutsideRootException
            && exception is not DirectoryNotFoundException)
        {
            _root.SetAside(partial, _aside(path));
            _recorded?.Invoke(new ActivityRecord
            {
                At = _now(),
                Direction = ActivityDirection.Upload,
                Kind = ActivityKind.Conflict,
                EntryId = file.EntryId,
                Name = file.Name,
                Path = path,
                Size = file.LocalSize,
            });
            return false;
        }
    }

    /// <summary>
    /// Le fichier au disque est-il la version de l'entrée ? Même longueur et même date à la
    /// milliseconde près suffisent ; sinon, à longueur égale, le contenu est haché et comparé.
    /// </summary>
    private static bool Untouched(IndexedEntry agreed, FileInfo disk)
    {
        // Missing files and links never count as untouched.
        if (agreed.Kind != EntryKind.File || !disk.Exists || disk.LinkTarget is not null) return false;
        // Fast path: the same size and a write time within 1 ms of the recorded one.
        if (agreed.LocalSize == disk.Length && agreed.LocalMTime is { } seen
            && Math.Abs((disk.LastWriteTimeUtc - seen.UtcDateTime).TotalMilliseconds) < 1)
        {
            return true;
        }
        // With no recorded hash, or a length that differs from the entry's size, the file counts
        // as changed.
        if (agreed.SyncedHash is not { } hash || disk.Length != agreed.Size) return false;
        using var digest = new Core.Transfer.ContentHash();
        using var contents = new FileStream(
            disk.FullName, FileMode.Open, FileAccess.Read,
            FileShare.ReadWrite | FileShare.Delete, 128 * 1024);
        var buffer = new byte[128 * 1024];
        int read;
        while ((read = contents.Read(buffer)) > 0) digest.Append(buffer.AsSpan(0, read));
        return string.Equals(Convert.ToHexString(digest.GetHash()), hash, StringComparison.OrdinalIgnoreCase);
    }

    private List<IndexedEntry> Subtree(IndexedEntry folder)
    {
        var collected = new List<IndexedEntry> { folder };
        // The seen set stops a cycle or a repeated child in the index from being collected twice.
        var seen = new HashSet<Guid> { folder.EntryId };
        var layer = new List<IndexedEntry> { folder };
        for (var depth = 0; depth < MaxDepth && layer.Count > 0; depth++)
        {
            var next = new List<IndexedEntry>();
            foreach (var parent in layer)
                foreach (var child in _index.Children(parent.EntryId))
                    if (seen.Add(child.EntryId)) next.Add(child);
            collected.AddRange(next);
            layer = next;
        }
        return collected;
    }
}
