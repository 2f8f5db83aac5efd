/*
 * Bit flags for input hints, unsupported on macOS and Windows; they combine with |, so Spellcheck
 * | Lowercase gives 3.
 */
using System;
using System.Runtime.Versioning;

namespace WebKit;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
[Flags]
public enum InputHints : uint
{
    None = 0,
    Spellcheck = 1,
    Lowercase = 2,
    UppercaseChars = 4,
    UppercaseWords = 8,
    UppercaseSentences = 16,
    InhibitOsk = 32,
}
