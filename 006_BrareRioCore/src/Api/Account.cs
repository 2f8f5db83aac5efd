using System.Text.Json.Serialization;

namespace BrareRio.Core.Api;

/// <summary>The account as the drive describes it: who, which tenant and plan, how full, what it may do.</summary>
public sealed record AccountInfo
{
    public required UserInfo User { get; init; }

    public required TenantInfo Tenant { get; init; }

    public required UsageInfo Usage { get; init; }

    public required AccountAccessInfo Access { get; init; }

    public TrashInfo? Trash { get; init; }

    public bool OverQuota { get; init; }

    /// <summary>While over quota: until when whole files may still be downloaded.</summary>
    public DateTimeOffset? GraceDownloadUntil { get; init; }

    /// <summary>While over quota: when the contents are due to be deleted.</summary>
    public DateTimeOffset? GraceDeleteAt { get; init; }
}

public sealed record UserInfo
{
    public Guid? Id { get; init; }

    public string? Email { get; init; }

    public string? Name { get; init; }

    /// <summary>The page where the user manages the account.</summary>
    public string? AccountUrl { get; init; }
}

public sealed record TenantInfo
{
    public Guid Id { get; init; }

    /// <summary>"active", or the state that holds the tenant back.</summary>
    public string State { get; init; } = "";

    public long QuotaBytes { get; init; }

    public PlanInfo? Plan { get; init; }
}

public sealed record PlanInfo
{
    public string Id { get; init; } = "";

    /// <summary>The plan's name by language ("fr", "en").</summary>
    public IReadOnlyDictionary<string, string> Names { get; init; } = new Dictionary<string, string>();

    /// <summary>The name in the locale's language, else in French, else any.</summary>
    public string? NameIn(string? locale)
        => locale is not null && Names.TryGetValue(locale, out var name) ? name
            : Names.TryGetValue("fr", out name) ? name
            : Names.Values.FirstOrDefault();
}

public sealed record UsageInfo
{
    public long UsedBytes { get; init; }

    public long AvailableBytes { get; init; }
}

public sealed record AccountAccessInfo
{
    public bool Read { get; init; }

    public bool Write { get; init; }

    public bool Delete { get; init; }

    /// <summary>Whether whole files may be downloaded; null when the drive does not say.</summary>
    public bool? Download { get; init; }
}

public sealed record TrashInfo
{
    public long? RetentionSeconds { get; init; }
}

/// <summary>The drive's answers, in its snake_case.</summary>
[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.SnakeCaseLower)]
[JsonSerializable(typeof(AccountInfo))]
[JsonSerializable(typeof(DriveEntry))]
[JsonSerializable(typeof(ChangePage))]
[JsonSerializable(typeof(ShareLink))]
[JsonSerializable(typeof(UploadSession))]
[JsonSerializable(typeof(ChunkAck))]
[JsonSerializable(typeof(FinishResult))]
internal sealed partial class ApiJson : JsonSerializerContext
{
}
