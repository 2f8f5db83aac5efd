using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BrareRio.Core.Api;

/// <summary>The account is mid-transition out of a state the action does not cover.</summary>
public sealed class AccountStateException(string state, string message) : Exception(message)
{
    public string State { get; } = state;
    public const string GraceDownloadExpired = "grace_download_expired";
}
/// <summary>An expiring, unauthenticated download URL for an encrypted blob.</summary>
public sealed record ShareLink(string Url, DateTimeOffset ExpiresAt);

/// <summary>
/// Presents any byte view to HttpContent, and fires after each slice is written.
/// </summary>
internal sealed class MovingContent(ReadOnlyMemory<byte> bytes, Action moved) : HttpContent
{
    private ReadOnlyMemory<byte> _bytes = bytes;
    private readonly Action _moved = moved;
    /// <summary>
    /// 64 &lt;&lt; 10 is 65,536 bytes; the last slice takes whatever remains.
    /// </summary>
    internal const int Slice = 64 << 10;

    /// <summary>
    /// Overload without a token forwards with CancellationToken.None, so such writes cannot be
    /// cancelled.
    /// </summary>
    protected override Task SerializeToStreamAsync(Stream stream, TransportContext? context)
        => SerializeToStreamAsync(stream, context, CancellationToken.None);

    protected override async Task SerializeToStreamAsync(Stream stream, TransportContext? context, CancellationToken cancellationToken)
    {
        // Writes straight from the block; no copy into a scratch buffer.
        for (int offset = 0; offset < _bytes.Length; offset += Slice)
        {
            await stream.WriteAsync(_bytes.Slice(offset, Math.Min(Slice, _bytes.Length - offset)), cancellationToken)
                        .ConfigureAwait(false);
            // Runs once per slice after its write completes, so a 150 KB body fires it three times
            // (64 + 64 + 22 KB); an empty body never fires it.
            _moved();
        }
    }

    /// <summary>
    /// Reporting the length up front lets the request send a Content-Length header instead of
    /// chunked encoding.
    /// </summary>
    protected override bool TryComputeLength(out long length) { length = _bytes.Length; return true; }
}
