/*
 * Three permission state values numbered 0 to 2, marked unsupported on macOS and Windows.
 */
using System;
using System.Runtime.Versioning;

namespace WebKit;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public enum PermissionState
{
    Granted = 0,
    Denied = 1,
    Prompt = 2,
}
