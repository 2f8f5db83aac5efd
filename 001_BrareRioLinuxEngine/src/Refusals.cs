namespace BrareRio.Linux.Engine;

/// <summary>What the engine itself leaves in the sync root.</summary>
public static class Refusals
{
    /// <summary>The names of the engine's own leftovers there (the parking folder of a full copy), never badged.</summary>
    public static IEnumerable<string> Residues { get; } = [".miritia-partial"];
}

/// <summary>A set of names fixed when made: a new set replaces it whole.</summary>
public sealed class NameSet(IEnumerable<string> names)
{
    private readonly string[] _names = [.. names.Distinct(StringComparer.Ordinal)];

    public IEnumerable<string> Names() => _names;
}
