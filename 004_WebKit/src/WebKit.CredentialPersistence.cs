/*
 * Three credential persistence values numbered 0 to 2, marked unsupported on macOS and Windows.
 */
using System;
using System.Runtime.Versioning;

namespace WebKit;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public enum CredentialPersistence
{
    None = 0,
    ForSession = 1,
    Permanent = 2,
}
