using System.Runtime.Versioning;

namespace WebKit;

/// <summary>
/// What a decide-policy signal asks about: following a link, opening a new window, or showing a response.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public enum PolicyDecisionType
{
    NavigationAction = 0,
    NewWindowAction = 1,
    Response = 2,
}
