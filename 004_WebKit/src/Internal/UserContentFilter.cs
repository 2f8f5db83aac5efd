/*
 * Declares the native functions of the reference-counted user content filter record. Every call
 * except GetGType takes the typed handle rather than a raw pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace WebKit.Internal;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public partial class UserContentFilter
{
    /// <summary>
    /// Gives the GType that UserContentFilterHandle uses for its boxed copy and free calls.
    /// </summary>
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_user_content_filter_get_type")]
    public static extern nuint GetGType();

    [Version("2.24")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_user_content_filter_get_identifier")]
    public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetIdentifier(UserContentFilterHandle user_content_filter);

    /// <summary>
    /// Ref returns a new owned handle for the extra reference. Each Ref must be balanced by one
    /// Unref, or by the owned handle being released.
    /// </summary>
    [Version("2.24")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_user_content_filter_ref")]
    public static extern UserContentFilterOwnedHandle Ref(UserContentFilterHandle user_content_filter);

    /// <summary>
    /// Unref drops one reference and does not invalidate the managed handle passed in.
    /// </summary>
    [Version("2.24")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_user_content_filter_unref")]
    public static extern void Unref(UserContentFilterHandle user_content_filter);
}
