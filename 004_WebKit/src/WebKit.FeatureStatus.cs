/*
 * Eight feature status values numbered 0 to 7 in declared order, marked unsupported on macOS and
 * Windows.
 */
using System;
using System.Runtime.Versioning;

namespace WebKit;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public enum FeatureStatus
{
    Embedder = 0,
    Unstable = 1,
    Internal = 2,
    Developer = 3,
    Testable = 4,
    Preview = 5,
    Stable = 6,
    Mature = 7,
}
