using System.Net;
using BrareRio.Core.Api;

namespace BrareRio.Linux.Engine.Backups;

/// <summary>Makes the folders backups go into on the drive (Sauvegardes, then the computer's
/// folder) and remembers them, for every backup of the session at once, so two backups starting
/// together do not both make "Sauvegardes".</summary>
internal sealed class RemoteFolders : IDisposable
{
    private readonly SemaphoreSlim _gate = new(1, 1);
    /// <summary>The folders made or found, by their path from the top of the drive ("" is the top).</summary>
    private readonly Dictionary<string, Guid> _known = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>The folder at <paramref name="names"/> from the top of the drive, each one made
    /// where it is missing.</summary>
    public async Task<Guid> EnsureAsync(BackupContext context, IEnumerable<string> names, CancellationToken cancellationToken)
    {
        await _gate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            if (!_known.TryGetValue("", out var parent))
                _known[""] = parent = (await context.Client.GetRootAsync(cancellationToken).ConfigureAwait(false)).Id;
            var path = "";
            foreach (var name in names)
            {
                path += "/" + name;
                if (!_known.TryGetValue(path, out var id))
                    _known[path] = id = await MakeAsync(context, parent, name, cancellationToken).ConfigureAwait(false);
                parent = id;
            }
            return parent;
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>Drops the folders the drive trashed, and those under them; gives the ids dropped.</summary>
    public IReadOnlyList<Guid> Forget(IReadOnlyCollection<Guid> entryIds)
    {
        _gate.Wait();
        try
        {
            var trashed = _known.Where(k => k.Key.Length > 0 && entryIds.Contains(k.Value)).Select(k => k.Key + "/").ToList();
            var gone = _known.Where(k => trashed.Exists(t => (k.Key + "/").StartsWith(t, StringComparison.OrdinalIgnoreCase))).ToList();
            foreach (var key in gone) _known.Remove(key.Key);
            return [.. gone.Select(k => k.Value)];
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>A new folder named <paramref name="name"/> in <paramref name="parent"/>, or the
    /// folder already there by that name as the session's index knows it.</summary>
    public static async Task<Guid> MakeAsync(BackupContext context, Guid parent, string name, CancellationToken cancellationToken)
    {
        try
        {
            return (await context.Client.CreateFolderAsync(parent, name, cancellationToken).ConfigureAwait(false)).Id;
        }
        catch (HttpRequestException taken) when (taken.StatusCode == HttpStatusCode.Conflict)
        {
            var there = context.Index.Children(parent).FirstOrDefault(e => e.RemoteAlive && e.Kind != EntryKind.File
                && string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));
            if (there is null) throw;
            return there.EntryId;
        }
    }

    public void Dispose() => _gate.Dispose();
}
