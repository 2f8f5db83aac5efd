using System.Net;
using System.Net.Http.Headers;
using System.Text.Json.Nodes;

namespace BrareRio.Core.Api;

/// <summary>The drive's upload sessions and content downloads, for the Uploader and the Downloader.</summary>
public sealed partial class BrareRioClient
{
    /// <summary>Opens an upload session for a file of <paramref name="size"/> bytes under <paramref name="parentId"/>.</summary>
    internal Task<UploadSession> OpenUploadAsync(Guid parentId, string name, long size, DateTimeOffset mtime,
        Guid? baseVersionId, CancellationToken cancellationToken)
        => ReadAsync(() => new(HttpMethod.Post, "api/v1/uploads")
        {
            Content = Json(new JsonObject
            {
                ["parent_id"] = parentId,
                ["name"] = name,
                ["size"] = size,
                ["mtime"] = mtime,
                ["base_version_id"] = baseVersionId,
            }),
        }, ApiJson.Default.UploadSession, cancellationToken);

    internal Task<UploadSession> GetUploadAsync(Guid uploadId, CancellationToken cancellationToken)
        => ReadAsync(() => new(HttpMethod.Get, $"api/v1/uploads/{uploadId}"), ApiJson.Default.UploadSession, cancellationToken);

    /// <summary>Sends one chunk with its SHA-256; <paramref name="moved"/> fires after each slice written.</summary>
    internal Task<ChunkAck> SendChunkAsync(Guid uploadId, int index, ReadOnlyMemory<byte> bytes, string sha256, Action moved,
        CancellationToken cancellationToken)
        => ReadAsync(() =>
        {
            var content = new MovingContent(bytes, moved);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            var request = new HttpRequestMessage(HttpMethod.Put, $"api/v1/uploads/{uploadId}/chunks/{index}") { Content = content };
            request.Headers.Add("X-Chunk-Sha256", sha256);
            return request;
        }, ApiJson.Default.ChunkAck, cancellationToken, Timeout.InfiniteTimeSpan);

    /// <summary>Closes the session into a new version of the entry; asking again returns the same result.</summary>
    internal Task<FinishResult> FinishUploadAsync(Guid uploadId, CancellationToken cancellationToken)
        => ReadAsync(() => new(HttpMethod.Post, $"api/v1/uploads/{uploadId}/finish"), ApiJson.Default.FinishResult,
            cancellationToken);

    /// <summary>
    /// The content of an entry's current version, or of <paramref name="versionId"/>, from
    /// <paramref name="offset"/> for <paramref name="length"/> bytes (to the end when null).
    /// </summary>
    public async Task<RangedContent> DownloadAsync(Guid entryId, Guid? versionId, long offset, long? length,
        CancellationToken cancellationToken)
    {
        var answer = await SendAsync(() =>
        {
            var request = new HttpRequestMessage(HttpMethod.Get,
                $"api/v1/entries/{entryId}/content" + (versionId is { } version ? $"?version={version}" : ""));
            request.Headers.Range = new RangeHeaderValue(offset, length is { } count ? offset + count - 1 : null);
            return request;
        }, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
        var partial = answer.StatusCode == HttpStatusCode.PartialContent;
        var total = partial ? answer.Content.Headers.ContentRange?.Length : answer.Content.Headers.ContentLength;
        return new RangedContent(await answer.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false),
            answer.Headers.ETag?.Tag ?? "", total ?? -1, partial);
    }
}
