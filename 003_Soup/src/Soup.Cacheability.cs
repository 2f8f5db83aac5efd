/*
 * Cacheability bit flags; the members are distinct powers of two, so they combine by OR.
 */
namespace Soup;

[System.Flags]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public enum Cacheability : uint
{
    Cacheable = 1,
    Uncacheable = 2,
    Invalidates = 4,
    Validates = 8
}
