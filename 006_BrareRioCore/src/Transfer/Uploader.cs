using System.Diagnostics;
using System.Net;
using System.Security.Cryptography;
using BrareRio.Core.Api;

namespace BrareRio.Core.Transfer;

/// <summary>What an upload settled on the drive.</summary>
public sealed record UploadOutcome
{
    public Guid EntryId { get; init; }

    public long Revision { get; init; }

    public Guid? VersionId { get; init; }

    /// <summary>The drive's content hash of the new version.</summary>
    public string ContentHash { get; init; } = "";
}

/// <summary>
/// Sends a file through a resumable upload session: chunk by chunk with each chunk's SHA-256,
/// skipping what the drive already acknowledged, then finishes it into a new version.
/// <paramref name="bytesPerSecond"/> reads the upload limit in force (zero or less: none).
/// </summary>
public sealed class Uploader(BrareRioClient client, Func<long>? bytesPerSecond = null)
{
    /// <summary>MovingContent's slice: progress steps by this much while a chunk is written.</summary>
    private const int Slice = MovingContent.Slice;

    public async Task<UploadOutcome> SendFileAsync(Stream source, Guid parentId, string name, long size, DateTimeOffset mtime,
        Guid? baseVersionId, Guid? uploadId, Func<Guid, Task> sessionStarted, IProgress<long>? progress,
        CancellationToken cancellationToken)
    {
        var session = uploadId is { } id ? await ResumableAsync(id, size, mtime, cancellationToken).ConfigureAwait(false) : null;
        if (session is null)
        {
            session = await client.OpenUploadAsync(parentId, name, size, mtime, baseVersionId, cancellationToken)
                .ConfigureAwait(false);
            await sessionStarted(session.Id).ConfigureAwait(false);
        }
        var buffer = new byte[session.BlockSize];
        long done = 0, sent = 0;
        var started = Stopwatch.GetTimestamp();
        for (var index = 0; index < session.ChunkCount; index++)
        {
            var offset = (long)index * session.BlockSize;
            var length = (int)Math.Min(session.BlockSize, size - offset);
            if (!session.Holds(index))
            {
                source.Position = offset;
                try
                {
                    await source.ReadExactlyAsync(buffer.AsMemory(0, length), cancellationToken).ConfigureAwait(false);
                }
                catch (EndOfStreamException)
                {
                    throw new ContentChangedException($"{name} got shorter while it was sent");
                }
                var before = done;
                var slices = 0;
                await client.SendChunkAsync(session.Id, index, buffer.AsMemory(0, length),
                    Convert.ToHexStringLower(SHA256.HashData(buffer.AsSpan(0, length))),
                    () => progress?.Report(before + Math.Min(++slices * (long)Slice, length)), cancellationToken)
                    .ConfigureAwait(false);
                sent += length;
                await UploadPace.HoldAsync(sent, started, bytesPerSecond?.Invoke() ?? 0, cancellationToken).ConfigureAwait(false);
            }
            done += length;
            progress?.Report(done);
        }
        if (source.Length != size) throw new ContentChangedException($"{name} changed size while it was sent");
        FinishResult result;
        try
        {
            result = await client.FinishUploadAsync(session.Id, cancellationToken).ConfigureAwait(false);
        }
        catch (HttpRequestException error) when (error.StatusCode is null or >= HttpStatusCode.InternalServerError)
        {
            // The drive may have finished without the answer reaching here: the session is kept,
            // and finishing it again returns the result.
            throw new FinishPendingException(error);
        }
        return new UploadOutcome
        {
            EntryId = result.Entry.Id,
            Revision = result.Entry.Revision,
            VersionId = result.Version.Id,
            ContentHash = result.Version.ContentHash,
        };
    }

    /// <summary>The session to go on with, or null when it is gone, expired, or for a file of another size or time.</summary>
    private async Task<UploadSession?> ResumableAsync(Guid uploadId, long size, DateTimeOffset mtime, CancellationToken cancellationToken)
    {
        try
        {
            var session = await client.GetUploadAsync(uploadId, cancellationToken).ConfigureAwait(false);
            return session.State is "open" or "finished" && session.Size == size && session.MTime == mtime ? session : null;
        }
        catch (HttpRequestException error) when (error.StatusCode is HttpStatusCode.NotFound or HttpStatusCode.Gone)
        {
            return null;
        }
        catch (UploadClosedException)
        {
            return null;
        }
    }
}
