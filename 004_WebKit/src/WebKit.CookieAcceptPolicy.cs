/*
 * Three cookie accept policies with explicit numbers, marked unsupported on macOS and Windows.
 */
using System;
using System.Runtime.Versioning;

namespace WebKit;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public enum CookieAcceptPolicy
{
    Always = 0,
    Never = 1,
    NoThirdParty = 2,
}
