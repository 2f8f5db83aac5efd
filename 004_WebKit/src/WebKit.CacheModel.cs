/*
 * Three cache model values with explicit numbers, marked unsupported on macOS and Windows.
 */
using System;
using System.Runtime.Versioning;

namespace WebKit;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public enum CacheModel
{
    DocumentViewer = 0,
    WebBrowser = 1,
    DocumentBrowser = 2,
}
