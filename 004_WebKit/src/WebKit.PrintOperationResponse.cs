/*
 * Two print operation responses numbered 0 and 1, unsupported on macOS and Windows.
 */
using System;
using System.Runtime.Versioning;

namespace WebKit;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public enum PrintOperationResponse
{
    Print = 0,
    Cancel = 1,
}
