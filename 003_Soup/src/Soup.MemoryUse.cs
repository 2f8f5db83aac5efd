/*
 * Three memory-use modes with fixed values zero, one and two.
 */
namespace Soup;

[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public enum MemoryUse
{
    Static = 0,
    Take = 1,
    Copy = 2
}
