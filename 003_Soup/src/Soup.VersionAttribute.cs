namespace Soup;

/// <summary>
/// The libsoup version that first has the marked member.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.All)]
public class VersionAttribute : System.Attribute
{
    public string Version { get; }

    public VersionAttribute(string version)
    {
        Version = version;
    }
}
