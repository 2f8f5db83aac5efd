/*
 * Two insecure content event values numbered 0 and 1, unsupported on macOS and Windows.
 */
using System;
using System.Runtime.Versioning;

namespace WebKit;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public enum InsecureContentEvent
{
    Run = 0,
    Displayed = 1,
}
