/*
 * Binds the calls for the native geolocation position record. New builds a position from latitude,
 * longitude and accuracy, the setters fill in the other fields in place, and Copy duplicates the
 * record. New and Copy return owned handles, whose release frees the record through BoxedFree with
 * this GType. The other calls take any GeolocationPositionHandle.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace WebKit.Internal;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public partial class GeolocationPosition
{
    /// <summary>
    /// GeolocationPositionHandle passes this GType to BoxedCopy and BoxedFree.
    /// </summary>
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_geolocation_position_get_type")]
    public static extern nuint GetGType();

    [Version("2.26")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_geolocation_position_copy")]
    public static extern GeolocationPositionOwnedHandle Copy(GeolocationPositionHandle position);

    [Version("2.26")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_geolocation_position_free")]
    public static extern void Free(GeolocationPositionHandle position);

    [Version("2.26")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_geolocation_position_set_altitude")]
    public static extern void SetAltitude(GeolocationPositionHandle position, double altitude);

    [Version("2.26")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_geolocation_position_set_altitude_accuracy")]
    public static extern void SetAltitudeAccuracy(GeolocationPositionHandle position, double altitude_accuracy);

    [Version("2.26")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_geolocation_position_set_heading")]
    public static extern void SetHeading(GeolocationPositionHandle position, double heading);

    [Version("2.26")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_geolocation_position_set_speed")]
    public static extern void SetSpeed(GeolocationPositionHandle position, double speed);

    /// <summary>
    /// The timestamp goes over as a raw unsigned 64-bit value.
    /// </summary>
    [Version("2.26")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_geolocation_position_set_timestamp")]
    public static extern void SetTimestamp(GeolocationPositionHandle position, ulong timestamp);

    /// <summary>
    /// Takes only these three doubles; altitude, heading, speed and timestamp are set afterwards
    /// through the setters.
    /// </summary>
    [Version("2.26")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_geolocation_position_new")]
    public static extern GeolocationPositionOwnedHandle New(double latitude, double longitude, double accuracy);
}
