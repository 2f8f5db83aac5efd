/*
 * Cookie SameSite policies, numbered from 0 for None to 2.
 */
namespace Soup;

[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public enum SameSitePolicy
{
    None = 0,
    Lax = 1,
    Strict = 2
}
