namespace BrareRio.Linux.Engine;

/// <summary>
/// The page's own API: requests to <c>/api/…</c> on the page's origin go to the drive with the
/// session's token, so the page never holds it. Only the headers named here pass either way.
/// </summary>
public static class ApiProxy
{
    /// <summary>The drive's API lives under this path, on the drive as on the page.</summary>
    public const string Prefix = "/api/";

    /// <summary>
    /// What the page may say to the drive. Never its cookies, its origin or an authorization of
    /// its own: the token is added on the way.
    /// </summary>
    public static IReadOnlyList<string> ForwardedRequestHeaders { get; } =
    [
        "Accept", "Accept-Language", "Content-Type", "If-Match", "If-None-Match",
        "If-Modified-Since", "If-Unmodified-Since", "Range", "X-Request-Id",
    ];

    /// <summary>
    /// What the drive may say back to the page. Never a cookie, a redirect, or a policy meant for
    /// the drive's own site.
    /// </summary>
    private static readonly HashSet<string> ReturnedResponseHeaders = new(StringComparer.OrdinalIgnoreCase)
    {
        "Content-Type", "Content-Range", "Content-Disposition", "Content-Language", "Accept-Ranges",
        "Cache-Control", "ETag", "Last-Modified", "Retry-After", "X-Request-Id",
    };

    private static readonly HashSet<string> Forwarded = new(ForwardedRequestHeaders, StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// The drive address a page request goes to, or false when the request is not for the API:
    /// another origin, a path outside <see cref="Prefix"/>, or one with a dot segment.
    /// </summary>
    public static bool TryTarget(string uri, string origin, Uri drive, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out Uri? target)
    {
        ArgumentException.ThrowIfNullOrEmpty(origin);
        ArgumentNullException.ThrowIfNull(drive);
        target = null;
        if (!Uri.TryCreate(uri, UriKind.Absolute, out var request) || !Uri.TryCreate(origin, UriKind.Absolute, out var page)
            || Uri.Compare(request, page, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) != 0)
        {
            return false;
        }

        // The path as sent, before any unescaping folds "%2E%2E" into "..".
        var path = request.AbsolutePath;
        if (!path.StartsWith(Prefix, StringComparison.Ordinal)
            || Uri.UnescapeDataString(path).Split('/', '\\').Any(segment => segment is "." or ".."))
        {
            return false;
        }

        // The fragment stays with the page; the query goes along.
        target = new Uri(drive, path + request.Query);
        return true;
    }

    public static bool ForwardsRequestHeader(string name) => Forwarded.Contains(name);

    public static bool ReturnsResponseHeader(string name) => ReturnedResponseHeaders.Contains(name);
}
