/*
 * Two cache kinds with fixed values, zero and one.
 */
namespace Soup;

[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public enum CacheType
{
    SingleUser = 0,
    Shared = 1
}
