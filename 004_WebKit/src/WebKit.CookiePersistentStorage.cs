/*
 * Two cookie storage formats numbered 0 and 1, marked unsupported on macOS and Windows.
 */
using System;
using System.Runtime.Versioning;

namespace WebKit;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public enum CookiePersistentStorage
{
    Text = 0,
    Sqlite = 1,
}
