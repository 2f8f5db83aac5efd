using System.Net;
using System.Net.Http.Headers;
using BrareRio.Linux.Engine;
using Gio;
using System.Linq;
using System.Threading;
using Soup;
using WebKit;
using HttpMethod = System.Net.Http.HttpMethod;

namespace BrareRio.Linux.App;

/// A secure origin served from the web bundle embedded in the binary.
internal sealed class PageScheme : IDisposable
{
    private readonly HttpClient _api;
    private readonly SyncService service;
    public const string Name = "miritia";
    public const string Origin = "miritia://app";

    /// The same ceiling as the server, so a request the proxy would
    /// forward never needs buffering beyond it.
    public const int MaxBody = 64 * 1024 * 1024;
    /// <summary>
    /// Process-wide, not per instance: the URI parser and WebKit's default context are global, so
    /// each registration happens once however many instances exist, and Interlocked lets only the
    /// first caller through.
    /// </summary>
    private static int _parser, _registered;

    private readonly Dictionary<string, byte[]> _files;
    private bool _disposed;
    private readonly string root;

    public PageScheme(SyncService service, string root)
    {
        this.service = service;
        this.root = root;

        _api = ClientHttp.Create(timeout: TimeSpan.FromSeconds(100));
        // Read once: the application is what just wrote them, so
        // nothing changes.
        _files = Snapshot(this.root);
    }

    /// Registering makes the scheme addressable in an absolute URL.
    /// It is not yet permitted to serve anything, which is the next step.
    public static void Register()
    {
        // UriParser.Register throws for a scheme already known, hence the check.
        if (Interlocked.Exchange(ref _parser, 1) == 0 && !UriParser.IsKnownScheme(Name))
        {
            // -1 gives the scheme no default port.
            UriParser.Register(new HttpStyleUriParser(), Name, -1);
        }
    }

    /// Whether a fetch comes from our own pages or from a remote
    /// document we host navigation for — see WebBridge.ComesFromOurPage.
    public static bool IsOurs(string uri) => WebBridge.ComesFromOurPage(uri, Origin);

    /// Serve `miritia://app/...` from the bundle, registered as secure and
    /// CORS-enabled.
    public void Attach()
    {
        // Only the first instance ever attaches, so later instances leave the handler bound to the
        // first one's Serve.
        if (Interlocked.Exchange(ref _registered, 1) != 0)
        {
            return;
        }

        WebContext web = WebContext.GetDefault();
        WebKit.SecurityManager security = web.GetSecurityManager();
        security.RegisterUriSchemeAsSecure(Name);
        security.RegisterUriSchemeAsCorsEnabled(Name);
        web.RegisterUriScheme(Name, Serve);
    }

    /// Whether a request escapes the page set: a segment that is, or
    /// decodes to, `.` or `..`, hidden behind a host, a query, a
    /// fragment or an escaping. The web build gets this from the
    /// browser; here the scheme is ours to enforce.
    internal static bool SafePath(string uri)
    {
        if (uri is null)
        {
            return false;
        }
        int authority = uri.IndexOf("://", StringComparison.Ordinal);
        string path = authority < 0 ? uri : uri[(authority + 3)..];
        int slash = path.IndexOf('/', StringComparison.Ordinal);
        // With no slash after the host, the path is empty and has nothing to escape.
        path = slash < 0 ? string.Empty : path[slash..];
        int cut = path.IndexOfAny(['?', '#']);
        if (cut >= 0)
        {
            path = path[..cut];
        }
        try
        {
            // Backslash is split on too, so a decoded `%5C` cannot hide a `..` segment.
            return !Uri.UnescapeDataString(path)
                .Split('/', '\\')
                .Any(segment => segment == "." || segment == "..");
        }
        catch (UriFormatException)
        {
            // Anything that cannot be decoded counts as escaping.
            return false;
        }
    }

    private void Serve(URISchemeRequest request)
    {
        string uri = request.GetUri();
        if (!SafePath(uri))
        {
            Finish(
                request,
                HttpStatusCode.BadRequest,
                [],
                [("Content-Type", "text/plain")]);
            return;
        }
        // The API paths are checked first. Forwarded with the session's
        // token, because a request from here would otherwise arrive
        // bearing none.
        if (!_disposed && ApiProxy.TryTarget(uri, Origin, service.Drive, out Uri? target))
        {
            // Not awaited, because the callback returns at once. ForwardAsync finishes the request
            // itself on every path, failures included.
            _ = ForwardAsync(request, target);
            return;
        }
        // Resolving is not enough: only files in the startup snapshot are served, so a file added
        // later is a 404.
        if (
            PageFiles.TryResolve(uri, Origin, root, out string? path)
            && _files.TryGetValue(path, out byte[]? content)
        )
        {
            // The headers arrive as CRLF-separated `Name: value` lines, each split at its first
            // colon.
            Finish(request, HttpStatusCode.OK, content, PageFiles.Headers(path).Split(["\r\n"], StringSplitOptions.None).Select(Header));
            return;
        }
        Finish(
            request,
            HttpStatusCode.NotFound,
            [],
            [("Content-Type", "text/plain")]);
    }

    internal static Dictionary<string, byte[]> Snapshot(string root)
    {
        // Ordinal keys match only exactly, case included.
        Dictionary<string, byte[]> files = new(StringComparer.Ordinal);
        string full = Path.GetFullPath(root);
        if (!Directory.Exists(full))
        {
            // A missing bundle gives an empty set, and every page request then answers 404.
            return files;
        }
        EnumerationOptions recursive = new()
        {
            RecurseSubdirectories = true,
            AttributesToSkip = FileAttributes.ReparsePoint
        };
        foreach (string path in Directory.EnumerateFiles(full, "*", recursive))
        {
            try
            {
                // Keys are full paths, since the enumeration starts from a full path.
                files[path] = System.IO.File.ReadAllBytes(path);
            }
            // Raced the operating system and lost; the file simply is
            // not served.
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                Journal.Note("page", ex);
            }
        }
        return files;
    }

    private static (string Key, string Value) Header(string line)
    {
        int cut = line.IndexOf(':', StringComparison.Ordinal);
        return (line[..cut], line[(cut + 1)..].Trim());
    }

    private async System.Threading.Tasks.Task ForwardAsync(URISchemeRequest request, Uri target)
    {
        try
        {
            (HttpStatusCode Status, byte[] Body, IEnumerable<(string Key, string Value)> Headers) answer =
                await CallAsync(request, target).ConfigureAwait(true);
            Finish(request, answer.Status, answer.Body, answer.Headers);
        }
        // The view can be gone by the time an answer arrives, and a
        // cancelled call is no error worth noting.
        catch (Exception ex) when (ex is not OutOfMemoryException)
        {
            if (ex is not (ObjectDisposedException or OperationCanceledException))
            {
                Journal.Note("page", ex);
            }
            Finish(request, HttpStatusCode.BadGateway, [], [("Content-Type", "text/plain")]);
        }
    }

    private async Task<(HttpStatusCode Status, byte[] Body, IEnumerable<(string Key, string Value)> Headers)> CallAsync(URISchemeRequest request, Uri target)
    {
        string? token = await service.AccessTokenAsync().ConfigureAwait(true);
        if (token is null)
        {
            return (HttpStatusCode.Unauthorized, [], [("Content-Type", "text/plain")]);
        }
        string method = request.GetHttpMethod();
        // An empty method is treated as GET.
        method = method is { Length: > 0 } ? method : "GET";

        // The original headers, copied out of the request object.
        List<(string Key, string Value)> headers = RequestHeaders(request.GetHttpHeaders());
        byte[]? body;
        using (InputStream? stream = WebKitNative.HttpBody(request))
        {
            body = Body(stream);
        }
        // Null means the upload passed MaxBody, and it is answered 413 without contacting the
        // server.
        if (body is null)
        {
            return (HttpStatusCode.RequestEntityTooLarge, [], [("Content-Type", "text/plain")]);
        }
        using HttpRequestMessage outgoing = new(new HttpMethod(method), target);
        outgoing.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        // Content- headers go on the content rather than the message, because request headers
        // refuse them.
        foreach ((string key, string value) in headers.Where(h => ApiProxy.ForwardsRequestHeader(h.Key) && !h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)))
        {
            outgoing.Headers.TryAddWithoutValidation(key, value);
        }
        // Every method except GET and HEAD gets a body even when empty, so an empty POST still
        // sends Content-Length: 0. GET or HEAD gets one only if it carries bytes.
        if (body.Length > 0 || method is not ("GET" or "HEAD"))
        {
            outgoing.Content = new ByteArrayContent(body);
            foreach ((string key, string value) in headers.Where(h => ApiProxy.ForwardsRequestHeader(h.Key) && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)))
            {
                outgoing.Content.Headers.TryAddWithoutValidation(key, value);
            }
        }
        // Headers first: a full download can be hundreds of megabytes,
        // and the whole answer in hand at once is the other way the same
        // ceiling gets passed.
        using HttpResponseMessage answer = await _api
            .SendAsync(outgoing, HttpCompletionOption.ResponseHeadersRead)
            .ConfigureAwait(true);
        // Copied now: the message is freed when this method ends, while
        // the view answers whenever it gets to it.
        List<(string Key, string Value)> returned =
        [
            .. answer.Headers.Concat(answer.Content.Headers)
                .Where(h => ApiProxy.ReturnsResponseHeader(h.Key))
                .Select(h => (h.Key, string.Join(", ", h.Value)))
        ];
        byte[]? bodyRead = await ReadAsync(answer).ConfigureAwait(true);
        if (bodyRead is null)
        {
            return (HttpStatusCode.RequestEntityTooLarge, [], [("Content-Type", "text/plain")]);
        }
        // The server's status passes through unchanged, errors included.
        return (answer.StatusCode, bodyRead, returned);
    }

    internal static List<(string Key, string Value)> RequestHeaders(MessageHeaders? headers)
    {
        List<(string Key, string Value)> copy = [];
        if (headers is null)
        {
            return copy;
        }
        // Only the listed names are read, and GetList joins repeats of one name into a single
        // value.
        foreach (string name in ApiProxy.ForwardedRequestHeaders)
        {
            string? value = headers.GetList(name);
            if (value is not null)
            {
                copy.Add((name, value));
            }
        }
        return copy;
    }

    /// In a copy: the snapshot outlives the request.
    internal static InputStream BodyStream(byte[] body) =>
        body.Length == 0
            // Passing none of it would read as no stream at all.
            ? MemoryInputStream.New()
            : MemoryInputStream.NewFromBytes(GLib.Bytes.New(body));

    /// The body of a request, or none when it carries no stream.
    private static byte[]? Body(InputStream? stream)
    {
        if (stream is null)
        {
            return [];
        }
        using MemoryStream buffer = new();
        byte[] block = new byte[65536];
        while (true)
        {
            int read = (int)stream.Read(block, null);
            if (read <= 0)
            {
                break;
            }
            // One byte past the ceiling is enough to know it was
            // passed, without ever holding a body that large.
            if (buffer.Length + read > MaxBody)
            {
                // Exactly MaxBody, 67,108,864 bytes, is kept; the 67,108,865th byte gives null.
                return null;
            }
            buffer.Write(block, 0, read);
        }
        return buffer.ToArray();
    }

    /// The answer, read to its end: the serving callback hands one
    /// complete answer over.
    private static async Task<byte[]?> ReadAsync(HttpResponseMessage answer)
    {
        // A declared length over the ceiling is refused before any reading. An absent length is
        // still caught by the count below.
        if (answer.Content.Headers.ContentLength is > MaxBody)
        {
            return null;
        }
        using MemoryStream body = new();
        byte[] buffer = new byte[65536];
        await using Stream incoming = await answer.Content.ReadAsStreamAsync().ConfigureAwait(true);
        while (true)
        {
            int read = await incoming.ReadAsync(buffer).ConfigureAwait(true);
            if (read <= 0)
            {
                break;
            }
            // One byte past the ceiling is enough to know it was
            // passed, without ever holding a body that large.
            if (body.Length + read > MaxBody)
            {
                return null;
            }
            body.Write(buffer, 0, read);
        }
        return body.ToArray();
    }

    private static void Finish(URISchemeRequest request, HttpStatusCode status, byte[] body, IEnumerable<(string Key, string Value)> headers)
    {
        URISchemeResponse response = URISchemeResponse.New(BodyStream(body), body.Length);
        response.SetStatus((uint)status, null);

        // The content type is set on the response itself, without its
        // parameters.
        MessageHeaders answer = MessageHeaders.New(MessageHeadersType.Response);
        string? content = null;
        foreach ((string key, string value) in headers)
        {
            if (key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
            {
                content = Bare(value);
                answer.Append(key, content);
            }
            else
            {
                answer.Append(key, value);
            }
        }
        // With no Content-Type among the headers, the body is declared as generic bytes.
        response.SetContentType(content ?? "application/octet-stream");
        response.SetHttpHeaders(answer);
        request.FinishWithResponse(response);
    }

    /// <summary>
    /// For example, `text/html; charset=utf-8` becomes `text/html`.
    /// </summary>
    private static string Bare(string type) => type.Split(';', 2)[0].Trim();

    public void Dispose()
    {
        // Set before the client is freed, so requests arriving afterwards stop using it.
        _disposed = true;
        _api.Dispose();
    }
}
