/*
 * Two user style levels numbered 0 and 1, marked unsupported on macOS and Windows.
 */
using System;
using System.Runtime.Versioning;

namespace WebKit;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public enum UserStyleLevel
{
    User = 0,
    Author = 1,
}
