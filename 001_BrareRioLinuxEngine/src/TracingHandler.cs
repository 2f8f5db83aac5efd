using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;

namespace BrareRio.Linux.Engine;

/// <summary>
/// Traces the service's HTTP traffic: one line per response
/// carrying the method, route, status, round-trip time and the
/// service's correlation identifier when it returns one — the
/// evidence needed to diagnose a sync failure without a proxy or a
/// packet capture.
/// </summary>
internal sealed partial class TracingHandler(HttpMessageHandler inner)
    : DelegatingHandler(inner)
{
    /// <summary>
    /// Tried in this order; the first header with a value passing SafeId wins.
    /// </summary>
    private static readonly string[] RequestIds =
        ["X-Request-Id", "Request-Id", "X-Correlation-Id"];

    protected override async Task<HttpResponseMessage> SendAsync(
        HttpRequestMessage request, CancellationToken cancellationToken)
    {
        long started = Stopwatch.GetTimestamp();
        string target = string.Create(CultureInfo.InvariantCulture,
            $"{request.Method} {Route(request.RequestUri)}");
        try
        {
            HttpResponseMessage response = await base
                .SendAsync(request, cancellationToken)
                .ConfigureAwait(false);
            DebugTrace.Note("http", string.Create(CultureInfo.InvariantCulture,
                $"{target} {(int)response.StatusCode} " +
                $"{Elapsed(started)}{RequestId(response)}"));
            return response;
        }
        catch (OperationCanceledException)
            when (cancellationToken.IsCancellationRequested)
        {
            // Only cancellation of this request's own token is logged as cancelled; any other
            // cancellation is logged as a failure below.
            DebugTrace.Note("http", string.Create(CultureInfo.InvariantCulture,
                $"{target} annulée {Elapsed(started)}"));
            throw;
        }
        catch (Exception error) when (error is HttpRequestException
            or OperationCanceledException or IOException)
        {
            // Adds the HttpRequestError category, not the exception message.
            string cause = error is HttpRequestException http
                ? " " + http.HttpRequestError : string.Empty;
            DebugTrace.Note("http", string.Create(CultureInfo.InvariantCulture,
                $"{target} échec {error.GetType().Name}{cause} {Elapsed(started)}"));
            throw;
        }
    }

    /// <summary>
    /// The endpoint with identifiers reduced to placeholders, so one
    /// run's traffic lines up across users, drives and chunks while
    /// query strings, credentials and file names never reach the log.
    /// </summary>
    internal static string Route(Uri? uri)
    {
        // AbsolutePath throws on a relative Uri, hence the guard.
        if (uri is null || !uri.IsAbsoluteUri)
            return "?";
        IEnumerable<string> segments = from string name
                in uri.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries)
            select Word().IsMatch(name) ? name
                : Number().IsMatch(name) ? "{n}" : "{id}";
        return string.Join('/', new List<string> { uri.Authority }
            .Concat(segments));
    }

    private static string RequestId(HttpResponseMessage response)
    {
        foreach (string name in RequestIds)
        {
            // Only the first value is checked; if it fails SafeId the next header is tried.
            if (response.Headers.TryGetValues(name, out var values)
                && values.FirstOrDefault() is { } id
                && SafeId().IsMatch(id))
            {
                return " req=" + id;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Whole milliseconds, e.g. 12.6 elapsed prints "13 ms".
    /// </summary>
    internal static string Elapsed(long started) =>
        string.Create(CultureInfo.InvariantCulture,
            $"{Stopwatch.GetElapsedTime(started).TotalMilliseconds:0} ms");

    [GeneratedRegex("^(?:v\\d{1,2}|\\.well-known|[a-z][a-z_\\-]{0,39})$", RegexOptions.CultureInvariant)]
    private static partial Regex Word();

    [GeneratedRegex("^\\d{1,9}$", RegexOptions.CultureInvariant)]
    private static partial Regex Number();

    [GeneratedRegex("^[A-Za-z0-9._\\-]{1,80}$", RegexOptions.CultureInvariant)]
    private static partial Regex SafeId();
}
