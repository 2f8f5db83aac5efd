using System.Runtime.Versioning;

namespace WebKit;

/// <summary>
/// The stages of a load that the load-changed signal reports, in the order they happen.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public enum LoadEvent
{
    Started = 0,
    Redirected = 1,
    Committed = 2,
    Finished = 3,
}
