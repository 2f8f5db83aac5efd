using System.Runtime.Versioning;

namespace WebKit;

/// <summary>
/// Into which frames a user script or style sheet is injected.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public enum UserContentInjectedFrames
{
    AllFrames = 0,
    TopFrame = 1,
}
