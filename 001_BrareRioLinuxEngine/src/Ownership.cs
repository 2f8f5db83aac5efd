namespace BrareRio.Linux.Engine;

/// <summary>
/// The same folder carried by two installed versions of the same package. There is no
/// such concept on Linux; the type is retained only so a refusal can be described, and
/// is never produced here.
/// </summary>
public sealed record OtherFamily(string Publisher, string Version);

/// <summary>
/// Which published versions of the application are installed, so the folder can be
/// refused to more than one at a time. There is no package framework here.
/// </summary>
public static class PackageFamilies
{
    /// <summary>
    /// Always null, so no folder is ever refused for being carried by another version.
    /// </summary>
    public static OtherFamily? Other() => null;
}

public sealed class OtherFamilyException(OtherFamily other)
    : InvalidOperationException($"the folder is carried by {other.Publisher} {other.Version}")
{
    public OtherFamily Other { get; } = other;
}
