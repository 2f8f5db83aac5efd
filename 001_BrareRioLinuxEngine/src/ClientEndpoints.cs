using System.Text.Json;
using System.Text.Json.Serialization;

namespace BrareRio.Linux.Engine;

/// <summary>The endpoints file beside the binary, one per channel: where sign-in and the drive are.</summary>
public sealed record EndpointsFile
{
    [JsonPropertyName("issuer")]
    public required Uri Issuer { get; init; }

    [JsonPropertyName("drive")]
    public required Uri Drive { get; init; }
}

/// <summary>The servers a run talks to: the sign-in issuer and the drive.</summary>
public sealed record ClientEndpoints
{
    public required Uri Issuer { get; init; }

    public required Uri Drive { get; init; }

    /// <summary>
    /// Reads the channel's endpoints file from <paramref name="folder"/>: endpoints.json, or
    /// endpoints.development.json for the development channel.
    /// </summary>
    public static ClientEndpoints Load(string folder, bool development)
    {
        var path = Path.Combine(folder, development ? "endpoints.development.json" : "endpoints.json");
        var file = JsonSerializer.Deserialize(File.ReadAllBytes(path), EndpointsJson.Default.EndpointsFile)
            ?? throw new InvalidOperationException($"{path} holds no endpoints");
        // The drive is the API's base address: its paths are read below it.
        var drive = file.Drive.AbsoluteUri.EndsWith('/') ? file.Drive : new Uri(file.Drive.AbsoluteUri + "/");
        return new ClientEndpoints { Issuer = file.Issuer, Drive = drive };
    }
}
