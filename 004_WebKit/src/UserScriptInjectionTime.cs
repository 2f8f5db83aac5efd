using System.Runtime.Versioning;

namespace WebKit;

/// <summary>
/// When a user script is injected: at the start of the document, before any of its content is parsed, or at its end.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public enum UserScriptInjectionTime
{
    Start = 0,
    End = 1,
}
