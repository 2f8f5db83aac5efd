/*
 * HTTP versions with fixed values from zero to two, oldest first.
 */
namespace Soup;

[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public enum HTTPVersion
{
    Http10 = 0,
    Http11 = 1,
    Http20 = 2
}
