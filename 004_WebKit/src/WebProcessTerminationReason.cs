using System.Runtime.Versioning;

namespace WebKit;

/// <summary>
/// Why a web process ended, as given by the web-process-terminated signal.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public enum WebProcessTerminationReason
{
    Crashed = 0,
    ExceededMemoryLimit = 1,
    TerminatedByApi = 2,
}
