/*
 * Seven input purpose values numbered 0 to 6, marked unsupported on macOS and Windows.
 */
using System;
using System.Runtime.Versioning;

namespace WebKit;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public enum InputPurpose
{
    FreeForm = 0,
    Digits = 1,
    Number = 2,
    Phone = 3,
    Url = 4,
    Email = 5,
    Password = 6,
}
