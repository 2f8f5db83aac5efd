using System.Text.Json;
using System.Text.Json.Serialization;

namespace BrareRio.Linux.Engine;

/// <summary>
/// The public status document: the one banner to show, if any, and the page that tells more.
/// A document with anything off is refused whole, so what was showing stays.
/// </summary>
public sealed record PublicServiceStatus
{
    [JsonPropertyName("banner")]
    public ServiceBanner? Banner { get; init; }

    [JsonPropertyName("page_url")]
    public string? PageUrl { get; init; }

    /// <summary>The document read and checked; null when it does not parse or does not hold.</summary>
    public static PublicServiceStatus? Parse(byte[] body, bool development)
    {
        ArgumentNullException.ThrowIfNull(body);
        PublicServiceStatus? status;
        try { status = JsonSerializer.Deserialize(body, ServiceStatusJson.Default.PublicServiceStatus); }
        catch (JsonException) { return null; }
        if (status is null || status.PageUrl is not null && Page(status.PageUrl, development) is null) return null;
        if (status.Banner is null) return status;
        // The checked copy carries the services in catalogue order.
        return status.Banner.Checked() is { } banner ? status with { Banner = banner } : null;
    }

    /// <summary>The page named, when it is one to open; otherwise none.</summary>
    public static Uri? PageAddress(string? pageUrl, bool development) => Page(pageUrl, development);

    /// <summary>
    /// An absolute https address without credentials; plain http too on this machine, or
    /// anywhere for a development build.
    /// </summary>
    private static Uri? Page(string? pageUrl, bool development) =>
        Uri.TryCreate(pageUrl, UriKind.Absolute, out var page)
        && (page.Scheme == Uri.UriSchemeHttps || (development || page.IsLoopback) && page.Scheme == Uri.UriSchemeHttp)
        && page.UserInfo.Length == 0
            ? page
            : null;
}
