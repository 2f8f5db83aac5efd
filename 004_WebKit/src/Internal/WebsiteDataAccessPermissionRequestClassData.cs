/*
 * Mirrors the native class structure in sequential layout, holding only the parent GObject class
 * data.
 */
using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitWebsiteDataAccessPermissionRequestClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct WebsiteDataAccessPermissionRequestClassData
{
    /// <summary>
    /// Must stay first, matching where the parent class sits natively.
    /// </summary>
    public GObject.Internal.ObjectClassData ParentClass;
}
