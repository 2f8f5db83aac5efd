/*
 * Server listening flags; each value is a separate bit, so they combine with OR.
 */
namespace Soup;

[System.Flags]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public enum ServerListenOptions : uint
{
    Https = 1,
    Ipv4Only = 2,
    Ipv6Only = 4
}
