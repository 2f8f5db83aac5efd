/*
 * Holds the tallies and lists from one planning pass as an immutable value, with init-only
 * properties set once through an object initializer.
 */
using System.Diagnostics.CodeAnalysis;

namespace BrareRio.Linux.Engine;

/// <summary>
/// What one planning pass of a sweep found and did.
/// </summary>
public readonly record struct PlanReport
{
    public int Examined { get; init; }
    public int Queued { get; init; }
    public int Adopted { get; init; }
    public int Forgotten { get; init; }
    public int Conflicts { get; init; }
    public int Incoming { get; init; }
    /// <summary>
    /// Record equality compares this and the other list properties by reference, not by their
    /// contents.
    /// </summary>
    public IReadOnlyList<Guid> Held { get; init; }
    public long HeldBytes { get; init; }
    public IReadOnlyList<string> LongPaths { get; init; }
    public int LongPathCount { get; init; }
    public IReadOnlyList<RefusedName> RefusedNames { get; init; }
    public int RefusedNameCount { get; init; }
}
