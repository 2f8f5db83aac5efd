using System.IO;
using System.Text.Json;
using BrareRio.Core.Api;
using BrareRio.Core.Index;
using BrareRio.Core.Transfer;

namespace BrareRio.Linux.Engine.FullCopy;

/// <summary>
/// Le téléchargement d'un fichier de la copie intégrale. Le contenu arrive d'abord à part, sous
/// <see cref="ConfinedRoot.Partial"/>, et ne prend sa place qu'une fois entier : on ne voit jamais
/// de fichier à moitié écrit. Il ne remplace qu'une copie restée telle que l'index l'a laissée.
/// </summary>
public sealed class CopyDownload(
    LocalIndex index,
    ConfinedRoot root,
    Downloader downloader,
    TransferBoard? board = null,
    Func<DateTimeOffset>? now = null)
{
    /// <summary>A wait this long without a byte ends the try; the operation comes back later.</summary>
    public static readonly TimeSpan Stall = TimeSpan.FromMinutes(1);

    private readonly Func<DateTimeOffset> _now = now ?? (() => DateTimeOffset.UtcNow);

    /// <summary>Carries one <see cref="OperationKind.Download"/>; null when there is nothing to fetch.</summary>
    public async Task<ActivityRecord?> RunAsync(Operation operation, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(operation);
        // An entry gone from the index or from the drive, or one that is no file, has no content.
        if (operation.EntryId is not { } id || index.Find(id) is not { Kind: EntryKind.File, RemoteAlive: true } entry)
            return null;
        var path = Read(operation) ?? entry.RemotePath;
        if (string.IsNullOrEmpty(path)) return null;

        var partial = "fetch-" + id.ToString("N");
        using (var ticket = board?.Start(TransferDirection.Download, entry.Name, path, entry.Size))
        await using (var file = root.OpenPartial(partial))
        {
            // An empty file has nothing to ask the drive for.
            if (entry.Size > 0)
                await downloader.StreamRangeAsync(id, 0, entry.Size, async (piece, token) =>
                {
                    await file.WriteAsync(piece, token).ConfigureAwait(false);
                    return true;
                }, entry.VersionId, ticket, Stall, cancellationToken).ConfigureAwait(false);
            if (file.Length != entry.Size)
                throw new IOException($"the drive sent {file.Length} of {entry.Size} bytes");
            file.Flush(flushToDisk: true);
            File.SetLastWriteTimeUtc(file.SafeFileHandle, entry.RemoteMTime.UtcDateTime);
        }

        // A copy changed here since the index saw it is the user's: it is not written over.
        var target = new FileInfo(LongPath.Under(root.Root, path));
        if (target.Exists && !Untouched(entry, path, target))
        {
            root.DeletePartial(partial);
            throw new DeferredException("local_changed");
        }

        root.Move(IndexPaths.Join(ConfinedRoot.Partial, partial), path, replace: true);
        target.Refresh();
        index.MarkSynced(entry.EntryId, entry.Revision, entry.ContentHash, path, WindowsFileId.Read(target.FullName),
            new DateTimeOffset(target.LastWriteTimeUtc), target.Length);
        return new ActivityRecord
        {
            At = _now(),
            Direction = ActivityDirection.Down,
            Kind = entry.KnownToDisk ? ActivityKind.Updated : ActivityKind.Added,
            EntryId = entry.EntryId,
            Name = entry.Name,
            Path = path,
            Size = entry.Size,
        };
    }

    /// <summary>The copy the index last synced at this path, at the size and time it left it.</summary>
    private static bool Untouched(IndexedEntry entry, string path, FileInfo disk) =>
        entry.SyncedPath == path && disk.LinkTarget is null && entry.LocalSize == disk.Length
        && entry.LocalMTime is { } seen && Math.Abs((disk.LastWriteTimeUtc - seen.UtcDateTime).TotalMilliseconds) < 1;

    private static string? Read(Operation operation)
    {
        try { return JsonSerializer.Deserialize(operation.Payload, WorkJson.Default.WorkPayload)?.Path; }
        catch (JsonException) { return null; }
    }
}
