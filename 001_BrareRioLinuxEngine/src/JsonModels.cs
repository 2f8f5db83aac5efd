using System.Text.Json.Serialization;

namespace BrareRio.Linux.Engine;

// --- /setup ---

public sealed record SetupPayload
{
    [JsonPropertyName("pending")]
    public bool Pending { get; init; }

    /// <summary>
    /// Marked required, so System.Text.Json throws on a setup message without "phase" rather than
    /// leaving it null.
    /// </summary>
    [JsonPropertyName("phase")]
    public required string Phase { get; init; }

    [JsonPropertyName("location")]
    public LocationPayload? Location { get; init; }

    [JsonPropertyName("reminded")]
    public bool Reminded { get; init; }

    /// <summary>User dismissed the dialog; the next wizard event will re-open it.</summary>
    [JsonPropertyName("cancelled")]
    public bool? Cancelled { get; init; }

    /// <summary>Location confirmed, folders choice still outstanding.</summary>
    [JsonPropertyName("folders_pending")]
    public bool FoldersPending { get; init; }
}

public sealed record LocationPayload
{
    [JsonPropertyName("path")]
    public required string Path { get; init; }

    /// <summary>What the OS would refuse about this path, or null when usable.</summary>
    [JsonPropertyName("refusal")]
    public string? Refusal { get; init; }

    /// <summary>
    /// A long, since an int would overflow past 2,147,483,647 bytes, just under 2 GiB free.
    /// </summary>
    [JsonPropertyName("free_bytes")]
    public long? FreeBytes { get; init; }

    /// <summary>
    /// The wire name "default" is a C# keyword, hence the IsDefault property; renaming the property
    /// leaves the JSON unchanged.
    /// </summary>
    [JsonPropertyName("default")]
    public bool IsDefault { get; init; }
}

// --- /update ---

public sealed record UpdatePayload
{
    /// <summary>none | available | deferred | downloading | staged | failed</summary>
    [JsonPropertyName("state")]
    public required string State { get; init; }

    [JsonPropertyName("code")]
    public string? Code { get; init; }

    /// <summary>
    /// Required as well, so even a "none" state must carry a version.
    /// </summary>
    [JsonPropertyName("version")]
    public required string Version { get; init; }
}

// --- /pick-location/result ---

public sealed record PickPayload
{
    [JsonPropertyName("cancelled")]
    public bool? Cancelled { get; init; }

    [JsonPropertyName("path")]
    public string? Path { get; init; }

    [JsonPropertyName("name")]
    public string? Name { get; init; }

    /// <summary>Directory-mode only; file mode leaves it absent.</summary>
    [JsonPropertyName("estimate")]
    public EstimatePayload? Estimate { get; init; }
}
