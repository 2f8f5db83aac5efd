namespace BrareRio.Linux.Engine;


/// <summary>
/// The sign-in window's own static files, with the transport deciding what may be
/// served. <see cref="WebBridge.ComesFromOurPage"/> is what keeps a request from
/// outside the page from being answered.
/// </summary>
public static class PageFiles
{
    public const string Default = "index.html";

    /// <summary>
    /// The file under the root for the request, or false when the page and the request
    /// do not agree or the request would leave the root.
    /// </summary>
    public static bool TryResolve(string requestUri, string origin, string root, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out string? file)
    {
        ArgumentException.ThrowIfNullOrEmpty(origin);
        ArgumentException.ThrowIfNullOrEmpty(root);

        file = null;

        // A relative URI, or one the page did not issue, is refused before any path is built.
        if (string.IsNullOrEmpty(requestUri) || !Uri.TryCreate(requestUri, UriKind.Absolute, out Uri? uri) || !WebBridge.ComesFromOurPage(requestUri, origin))
        {
            return false;
        }

        // Unescaping comes first, so "%2E%2E%2F" or "%5C" meets the checks below as "../" or "\\".
        string relative = Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/');
        if (relative.Length == 0 || relative.EndsWith('/'))
        {
            relative += Default;
        }

        if (relative.Contains('\\', StringComparison.Ordinal))
        {
            // The separator is '/', so a literal backslash in the request path is a
            // probe such as 'https://app/..\secret'. Reject it rather than
            // reinterpreting it as a separator.
            return false;
        }

        string candidate = Path.GetFullPath(Path.Combine(root, relative));
        // The separator suffix stops a sibling such as "rootx" from passing and means the root
        // folder itself is never served.
        if (!candidate.StartsWith(Path.GetFullPath(root) + Path.DirectorySeparatorChar, StringComparison.Ordinal))
        {
            // An absolute path or a traversal steps out of the root.
            return false;
        }

        file = candidate;
        return true;
    }

    /// <summary>
    /// The lookup ignores case. An unknown extension is sent as octet-stream, and nosniff stops the
    /// browser from guessing another type.
    /// </summary>
    public static string ContentType(string file) => Types.TryGetValue(Path.GetExtension(file), out string? type)
        ? type
        : "application/octet-stream";

    /// <summary>
    /// Everything a static file asks of the transport: its type, the content security
    /// policy, nosniff, no referrer and no caching.
    /// </summary>
    public static string Headers(string file) => string.Join("\r\n", new[]
    {
        "Content-Type: " + ContentType(file),
        "Content-Security-Policy: default-src 'none'; script-src 'self'; style-src 'self' 'unsafe-inline'; img-src 'self' data:; font-src 'self'; connect-src 'self'; frame-ancestors 'none'; base-uri 'none'",
        "X-Content-Type-Options: nosniff",
        "Referrer-Policy: no-referrer",
        "Cache-Control: no-cache",
    });

    /// <summary>
    /// Source maps are served as JSON.
    /// </summary>
    private static readonly Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        [".html"] = "text/html; charset=utf-8",
        [".js"] = "text/javascript; charset=utf-8",
        [".css"] = "text/css; charset=utf-8",
        [".json"] = "application/json; charset=utf-8",
        [".svg"] = "image/svg+xml",
        [".png"] = "image/png",
        [".jpg"] = "image/jpeg",
        [".webp"] = "image/webp",
        [".ico"] = "image/x-icon",
        [".woff2"] = "font/woff2",
        [".woff"] = "font/woff",
        [".map"] = "application/json; charset=utf-8",
    };
}
