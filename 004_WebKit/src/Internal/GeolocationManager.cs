/*
 * Binds the native geolocation manager calls on a raw manager pointer. Through them a position
 * update or a failure message is handed over, and the high accuracy setting is read.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace WebKit.Internal;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public partial class GeolocationManager
{
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_geolocation_manager_get_type")]
    public static extern nuint GetGType();

    /// <summary>
    /// The error text is passed as a non-nullable UTF-8 handle.
    /// </summary>
    [Version("2.26")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_geolocation_manager_failed")]
    public static extern void Failed(IntPtr manager, GLib.Internal.NonNullableUtf8StringHandle error_message);

    [Version("2.26")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_geolocation_manager_get_enable_high_accuracy")]
    public static extern bool GetEnableHighAccuracy(IntPtr manager);

    /// <summary>
    /// Accepts either handle variant, since the parameter is typed as the abstract
    /// GeolocationPositionHandle.
    /// </summary>
    [Version("2.26")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_geolocation_manager_update_position")]
    public static extern void UpdatePosition(IntPtr manager, Internal.GeolocationPositionHandle position);
}
