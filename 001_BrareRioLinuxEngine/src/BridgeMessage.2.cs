using System.Text.Json.Serialization;

namespace BrareRio.Linux.Engine;

/// <summary>
/// A typed message exchanged with the companion. Every message is serialised through
/// <see cref="BridgeJson"/>, so the wire format stays explicit rather than reflection-derived.
/// </summary>
public sealed record BridgeMessage(
    [property: JsonPropertyName("type")] string Type,
    [property: JsonPropertyName("status")] StatusPayload? Status = null,
    [property: JsonPropertyName("problems")] ProblemsPayload? Problems = null,
    [property: JsonPropertyName("activity")] ActivityPayload? Activity = null,
    [property: JsonPropertyName("transfers")] TransfersPayload? Transfers = null,
    [property: JsonPropertyName("route")] string? Route = null,
    [property: JsonPropertyName("navigate")] NavigatePayload? Navigate = null,
    [property: JsonPropertyName("settings")] SettingsPayload? Settings = null,
    [property: JsonPropertyName("local_space")] LocalSpacePayload? LocalSpace = null,
    [property: JsonPropertyName("freed")] FreedPayload? Freed = null,
    [property: JsonPropertyName("avatar")] AvatarPayload? Avatar = null,
    [property: JsonPropertyName("backups")] BackupsPayload? Backups = null,
    [property: JsonPropertyName("estimate")] EstimatePayload? Estimate = null,
    [property: JsonPropertyName("export")] ExportPayload? Export = null,
    [property: JsonPropertyName("windows")] IReadOnlyList<OpenWindow>? Windows = null,
    [property: JsonPropertyName("message")] string? Message = null);
