/*
 * Builds the User-Agent that the engine's HTTP clients send, and creates those clients. Describe
 * turns the reported distribution into a product token plus a bracketed comment. The comment holds
 * a lowercase id from the fixed list, or "other", plus the version only when it is a dotted
 * number. UserAgent computes this once at type initialisation, and Create copies it into each new
 * client's default headers.
 */
using System.Net.Http.Headers;
using System.Net.Security;
using System.Text.RegularExpressions;
using BrareRio.Linux;

namespace BrareRio.Linux.Engine;

public static partial class ClientHttp
{
    public const string Product = "BrareRio-Linux";

    public static readonly IReadOnlyList<string>
        Distributions = ["ubuntu", "debian", "fedora", "linuxmint", "opensuse-leap", "opensuse-tumbleweed"];

    public static IReadOnlyList<ProductInfoHeaderValue> UserAgent { get; } =
        Describe(AppVersion.Current, LinuxFacts.Distribution());

    internal static IReadOnlyList<ProductInfoHeaderValue> Describe(string version, (string? Id, string? Version) distribution)
    {
        var distributionId = distribution.Id?.ToLowerInvariant();
        var knownDistribution = distributionId is not null && Distributions.Contains(distributionId) ? distributionId : null;
        // The version is kept only for a listed distribution and a numeric form: ("Ubuntu",
        // "24.04") gives "(ubuntu 24.04)", while ("Ubuntu", "noble") gives "(ubuntu)" and ("arch",
        // "1") gives "(other)".
        var release = knownDistribution is not null && distribution.Version is not null && Release().IsMatch(distribution.Version) ? " " + distribution.Version : string.Empty;

        return
        [
            new(Product, version),
            new("(" + (knownDistribution ?? "other") + release + ")")
        ];
    }

    /// <summary>
    /// Accepts one to four numeric parts of up to six digits each: "22.04.1" passes, "22.04-lts"
    /// and "" fail.
    /// </summary>
    [GeneratedRegex(@"^[0-9]{1,6}(\.[0-9]{1,6}){0,3}$", RegexOptions.CultureInvariant)]
    private static partial Regex Release();

    public static HttpClient Create(Uri? baseAddress = null, TimeSpan? timeout = null)
    {
        // A drain size of zero means a response disposed before its body is fully read closes its
        // connection instead of being drained for reuse.
        var client = new HttpClient(new TracingHandler(new SocketsHttpHandler
        {
            MaxResponseDrainSize = 0
        }));

        foreach (var product in UserAgent)
        {
            client.DefaultRequestHeaders.UserAgent.Add(product);
        }

        if (baseAddress is not null) client.BaseAddress = baseAddress;
        // Without a timeout the client keeps HttpClient's default.
        if (timeout is { } value) client.Timeout = value;

        return client;
    }
}
