using BrareRio.Core.Index;

namespace BrareRio.Linux.Engine.Placeholders;

/// <summary>
/// Les badges des éléments du dossier : en phase, en attente, ou en difficulté. Les badges de
/// difficulté sont gardés (par <paramref name="save"/>) pour être retirés même après un redémarrage.
/// </summary>
/// <param name="time">The clock the keeping passes are paced by; the system's when null.</param>
public sealed class ItemBadges(
    string root,
    ItemStatesNative states,
    Func<string?> load,
    Func<string, bool> save,
    Action<string> log,
    TimeProvider? time)
{
    /// <summary>The pause between two passes over the whole index.</summary>
    public static readonly TimeSpan Every = TimeSpan.FromSeconds(30);

    private HashSet<string>? _held;

    /// <summary>Whether some item still shows a problem badge.</summary>
    public bool Holding => Held().Count > 0;

    /// <summary>
    /// Badges every synced item, pass after pass, until stopped: the items the drive no longer
    /// holds lose theirs, and nothing under a name not to badge gets one.
    /// </summary>
    public async Task KeepAsync(
        Func<(List<IndexedEntry>? Entries, List<IndexedEntry>? Hidden, HashSet<string> Unbadged, IEnumerable<string> Spellings, CancellationToken Life)> snapshot,
        CancellationToken cancellationToken)
    {
        do
        {
            var (entries, hidden, unbadged, spellings, life) = snapshot();
            if (life.IsCancellationRequested) return;
            unbadged.UnionWith(spellings);
            foreach (var gone in hidden ?? [])
                if (gone.SyncedPath is { Length: > 0 } path) states.Set(Full(path), null);
            var held = Held();
            foreach (var entry in entries ?? [])
            {
                if (entry.SyncedPath is not { Length: > 0 } path
                    || path.Split('\\').Any(unbadged.Contains) || held.Contains(Full(path))) continue;
                states.Set(Full(path), entry.SyncState == SyncState.Synced ? ItemBadge.Synced : ItemBadge.Pending);
            }
        }
        while (!cancellationToken.IsCancellationRequested
            && await Wait(cancellationToken).ConfigureAwait(false));
    }

    /// <summary>
    /// Puts a problem badge on each problem and on the folders above it, and takes it off what is
    /// no problem any more.
    /// </summary>
    public Task UpdateAsync(IReadOnlyList<IndexedEntry> problems, Func<Guid, IndexedEntry?> find, string locale,
        CancellationToken cancellationToken)
    {
        var marked = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (var problem in problems)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var note = (locale == "en" ? "Sync problem: " : "Problème de synchronisation : ") + (problem.ErrorCode ?? "?");
            // The seen set stops a cycle of parents in the index.
            var seen = new HashSet<Guid>();
            for (var item = problem; item is not null && seen.Add(item.EntryId);
                 item = item.ParentId is { } parent ? find(parent) : null)
                if (item.SyncedPath is { Length: > 0 } path) marked.TryAdd(Full(path), note);
        }

        foreach (var path in Held().Where(path => !marked.ContainsKey(path))) states.Set(path, null);
        foreach (var (path, note) in marked) states.Set(path, ItemBadge.Problem, note);
        _held = [.. marked.Keys];
        if (!save(string.Join('\n', _held))) log("badges non gardés");
        return Task.CompletedTask;
    }

    private HashSet<string> Held() =>
        _held ??= [.. (load() ?? string.Empty).Split('\n', StringSplitOptions.RemoveEmptyEntries)];

    private string Full(string relativePath) => Path.Join(root, relativePath.Replace('\\', '/'));

    private async Task<bool> Wait(CancellationToken cancellationToken)
    {
        try
        {
            await Task.Delay(Every, time ?? TimeProvider.System, cancellationToken).ConfigureAwait(false);
            return true;
        }
        catch (OperationCanceledException)
        {
            return false;
        }
    }
}
