using System.Text.Json;

using BrareRio.Core.Index;

namespace BrareRio.Linux.Engine;

/// <summary>
/// Les déplacements en file d'attente, lus une seule fois: la cible de chacun au cloud et
/// le chemin synchronisé que son entrée quitte.
/// </summary>
internal sealed class InFlight
{
    private readonly LocalIndex _index;
    private readonly DiskScanner _scanner;

    /// <summary>
    /// Pour chaque cible d'un déplacement en attente, l'entrée qui s'y rend et le chemin
    /// synchronisé qu'elle a aujourd'hui.
    /// </summary>
    private Dictionary<string, (Guid Id, string Source)>? _targets;

    /// <summary>Les chemins synchronisés que les déplacements en attente quittent.</summary>
    private List<string>? _leaving;

    /// <summary>Pour chaque chemin déjà demandé, s'il tient une entrée en échec absente du disque.</summary>
    private readonly Dictionary<string, bool> _failed = new(StringComparer.OrdinalIgnoreCase);

    private InFlight(LocalIndex index, DiskScanner scanner)
    {
        _index = index;
        _scanner = scanner;
    }

    /// <summary>Les déplacements de cet index; ils ne sont lus qu'à la première question.</summary>
    public static InFlight Of(LocalIndex index, DiskScanner scanner) => new(index, scanner);

    /// <summary>
    /// Le chemin d'aujourd'hui de ce qui se trouve sous la cible d'un déplacement en
    /// attente — la plus longue cible qui contient <paramref name="path"/> —, ou <c>null</c>
    /// si aucune ne le contient.
    /// </summary>
    public string? AgreedPathOf(string path)
    {
        ArgumentNullException.ThrowIfNull(path);
        Load();
        // With no queued moves there is nothing to match, so the prefix walk is skipped.
        if (_targets!.Count == 0)
        {
            return null;
        }

        // Walks prefixes from the longest to the shortest, each one ending just before a
        // backslash. "X\Y\f" tries "X\Y\f", then "X\Y", then "X". The loop ends when LastIndexOf
        // returns -1, or at 0 for a leading backslash.
        for (var cut = path.Length; cut > 0; cut = path.LastIndexOf('\\', cut - 1))
        {
            if (_targets.TryGetValue(path[..cut], out var move))
            {
                // path[cut..] keeps its leading backslash. With target "X\Y" from source "P\Q",
                // "X\Y\f" maps to "P\Q\f" and "X\Y" maps to "P\Q".
                return move.Source + path[cut..];
            }
        }

        return null;
    }

    /// <summary>
    /// Le chemin s'explique déjà: un déplacement en attente le quitte, ou une entrée en
    /// échec le tient.
    /// </summary>
    public bool Explains(string? agreedPath) => Moving(agreedPath) || Failed(agreedPath);

    /// <summary>Le chemin tombe sous un chemin qu'un déplacement en attente quitte.</summary>
    public bool Moving(string? agreedPath)
    {
        if (string.IsNullOrEmpty(agreedPath))
        {
            return false;
        }

        Load();
        return Covers(_leaving!, agreedPath);
    }

    /// <summary>
    /// Le chemin, ou l'un des dossiers qui le contiennent, tient une entrée en échec que le
    /// disque n'a pas. La réponse pour chaque dossier est gardée après la première question.
    /// </summary>
    public bool Failed(string? agreedPath)
    {
        if (string.IsNullOrEmpty(agreedPath))
        {
            return false;
        }

        // Uses the same longest-first prefix walk as AgreedPathOf. Each prefix is answered once
        // per instance, false included, so the index and the disk are asked at most once per
        // folder.
        for (var end = agreedPath.Length; end > 0; end = agreedPath.LastIndexOf('\\', end - 1))
        {
            var prefix = agreedPath[..end];
            if (!_failed.TryGetValue(prefix, out var occupied))
            {
                var entry = _index.FindBySyncedPath(prefix);
                occupied = entry is not null
                    && entry.SyncState == SyncState.Failed
                    && !_scanner.Occupied(prefix);
                _failed[prefix] = occupied;
            }

            if (occupied)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Un déplacement en attente quitte un chemin situé sous <paramref name="agreedPath"/>:
    /// le dossier se vide de ce qu'il contient encore.
    /// </summary>
    public bool Emptying(string? agreedPath)
    {
        if (string.IsNullOrEmpty(agreedPath))
        {
            return false;
        }

        Load();
        // The strict length test leaves out the folder itself. Only paths strictly beneath it
        // count as emptying it.
        return _leaving!.Exists(from => from.Length > agreedPath.Length && Under(from, agreedPath));
    }

    /// <summary>
    /// Une entrée vivante sous ce dossier a son chemin synchronisé hors de lui, là où le
    /// disque a déjà quelque chose.
    /// </summary>
    public bool KeepsWhatTheDiskHas(IndexedEntry folder)
    {
        ArgumentNullException.ThrowIfNull(folder);
        if (folder is not { Kind: BrareRio.Core.Api.EntryKind.Folder, SyncedPath.Length: > 0 } keptFolder)
        {
            return false;
        }
        var root = keptFolder.SyncedPath;

        // The folder is seeded as already visited. An entry reached twice is never checked or
        // walked again, which also stops a parent loop from running forever.
        var visited = new HashSet<Guid> { folder.EntryId };
        var pending = new Queue<Guid>();
        pending.Enqueue(folder.EntryId);
        while (pending.TryDequeue(out var parentId))
        {
            foreach (var child in _index.Children(parentId))
            {
                // `continue` comes before the enqueue, so the subtree of an entry that is not
                // alive remotely is never walked.
                if (!visited.Add(child.EntryId) || !child.RemoteAlive)
                {
                    continue;
                }
                var itsPath = child.SyncedPath;

                // Seul compte ce qui est placé ailleurs que sous le dossier et que le
                // disque a déjà.
                if (itsPath is { Length: > 0 }
                    && !Under(itsPath, root)
                    && _scanner.Occupied(itsPath))
                {
                    return true;
                }
                if (child.Kind == BrareRio.Core.Api.EntryKind.Folder)
                {
                    pending.Enqueue(child.EntryId);
                }
            }
        }
        return false;
    }

    /// <summary>Les déplacements en attente dont la cible tombe sous <paramref name="agreedPath"/>.</summary>
    public IEnumerable<(Guid EntryId, string Source, string Agreed)> MovesInto(string agreedPath)
    {
        ArgumentNullException.ThrowIfNull(agreedPath);
        Load();
        foreach (var (agreed, move) in _targets!)
        {
            if (Under(agreed, agreedPath))
            {
                yield return (move.Id, move.Source, agreed);
            }
        }
    }

    /// <summary>
    /// <paramref name="path"/> est <paramref name="folder"/> ou se trouve dessous, sans égard
    /// à la casse.
    /// </summary>
    public static bool Under(string path, string folder) =>
        path.Equals(folder, StringComparison.OrdinalIgnoreCase)
        || (path.Length > folder.Length
            && path[folder.Length] == '\\'
            && path.StartsWith(folder, StringComparison.OrdinalIgnoreCase));

    private static bool Covers(List<string> folders, string path) => folders.Exists(f => Under(path, f));

    private void Load()
    {
        // Moves are read only once per instance. Moves queued after the first question are not
        // seen by it.
        if (_targets is not null)
        {
            return;
        }

        var targets = new Dictionary<string, (Guid, string)>(StringComparer.OrdinalIgnoreCase);
        var leaving = new List<string>();
        foreach (var move in QueuedMoves.Read(_index))
        {
            var target = Target(move.Payload);
            // A move is dropped if its target is unreadable or empty, or if its entry is unknown
            // or has no synced path.
            if (target is not { Length: > 0 } || _index.Find(move.EntryId) is not { SyncedPath.Length: > 0 } entry)
            {
                continue;
            }
            // Two moves to the same target keep only the last one here. _leaving still lists both
            // sources.
            targets[target] = (move.EntryId, entry.SyncedPath);
            leaving.Add(entry.SyncedPath);
        }
        _targets = targets;
        _leaving = leaving;
    }

    /// <summary>La cible d'une charge de travail <c>move</c>; <c>null</c> si elle ne se lit pas.</summary>
    private static string? Target(string payload)
    {
        try
        {
            // Only JsonException becomes null. A JSON "null" payload also gives null through ?.
            // and other exceptions propagate.
            return JsonSerializer.Deserialize(payload, WorkJson.Default.WorkPayload)?.Target;
        }
        catch (JsonException)
        {
            return null;
        }
    }
}
