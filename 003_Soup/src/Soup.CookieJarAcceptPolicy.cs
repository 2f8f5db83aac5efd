/*
 * Cookie acceptance policies, with fixed values from zero to three.
 */
namespace Soup;

[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public enum CookieJarAcceptPolicy
{
    Always = 0,
    Never = 1,
    NoThirdParty = 2,
    GrandfatheredThirdParty = 3
}
