/*
 * Bit flags for find options, unsupported on macOS and Windows; they combine with |, so
 * CaseInsensitive | WrapAround is 17.
 */
using System;
using System.Runtime.Versioning;

namespace WebKit;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
[Flags]
public enum FindOptions : uint
{
    None = 0,
    CaseInsensitive = 1,
    AtWordStarts = 2,
    TreatMedialCapitalAsWordStart = 4,
    Backwards = 8,
    WrapAround = 16,
}
