using System.Text.Json;
using BrareRio.Core.Index;

namespace BrareRio.Linux.Engine.Uploads;

/// <summary>A piece of work that stopped being retried, as the problems list shows it.</summary>
public sealed record WorkProblem
{
    public required long Id { get; init; }

    /// <summary>The path the work is about; empty when its payload names none.</summary>
    public required string Path { get; init; }

    /// <summary>The last error it met.</summary>
    public string? Code { get; init; }

    public static WorkProblem Of(Operation operation)
    {
        string? path;
        // A payload that does not read names no path, like one without it.
        try { path = JsonSerializer.Deserialize(operation.Payload, WorkJson.Default.WorkPayload)?.Path; }
        catch (JsonException) { path = null; }
        return new WorkProblem { Id = operation.Id, Path = path ?? string.Empty, Code = operation.LastError };
    }
}
