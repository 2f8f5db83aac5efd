using System;

namespace WebKit;

/// <summary>
/// The library version that introduced the marked item.
/// </summary>
[AttributeUsage(AttributeTargets.All)]
public sealed class VersionAttribute : Attribute
{
    public string Version { get; }

    public VersionAttribute(string version)
    {
        Version = version;
    }
}
