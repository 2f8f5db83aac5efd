#nullable enable
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Diagnostics.CodeAnalysis;


namespace WebKit
{
    /// <summary>
    /// Holds a geographic position obtained from [WebKit.Geolocation](#WebKit.Geolocation.getCurrentPosition) API.
    /// You can get the coordinates, accuracy and optionally altitude information, if available, of the position.
    /// </summary>
    [UnsupportedOSPlatform("OSX")]
    [UnsupportedOSPlatform("Windows")]
    public sealed class GeolocationPosition : GLib.BoxedRecord, GObject.GTypeProvider, GObject.InstanceFactory, System.IEquatable<GeolocationPosition>
   , System.IDisposable
    {
        /// <summary>
        /// Get the GeolocationPosition handle
        /// </summary>
        public WebKit.Internal.GeolocationPositionOwnedHandle Handle {get;}
        
        /// <summary>
        /// Constructs a new boxed record
        /// </summary>
        /// <param name="handle">The specific handle to construct the boxed record with</param>
        public GeolocationPosition(WebKit.Internal.GeolocationPositionOwnedHandle handle)
        {
            // The wrapper adopts this handle as given, and Dispose later disposes this same
            // handle.
            Handle = handle;
            // This must follow the assignment because it acts on Handle. It lets the runtime
            // account for the native record that this wrapper keeps alive.
            Handle.SetMemoryPressure();
        }
        static object GObject.InstanceFactory.Create(IntPtr handle, bool ownsHandle)
        {
            // Both branches produce the owned handle type the constructor requires. ownsHandle
            // only decides whether the pointer is adopted directly or passed through FromUnowned
            // first.
            return new GeolocationPosition(ownsHandle ? new WebKit.Internal.GeolocationPositionOwnedHandle(handle) : WebKit.Internal.GeolocationPositionOwnedHandle.FromUnowned(handle));
        }

        /// <summary>
        /// Creates a new position with all the required fields specified.
        /// Optional attributes can be specified with the explicit setters.
        /// </summary>
        /// <param name="latitude">The latitude</param>
        /// <param name="longitude">The longitude</param>
        /// <param name="accuracy">The accuracy level</param>
        /// <returns>A new #WebKitGeolocationPosition</returns>
        [Version("2.26")]
        public static WebKit.GeolocationPosition New(double latitude, double longitude, double accuracy)
        {
            // Only latitude, longitude and accuracy are set here. Altitude, altitude accuracy,
            // heading, speed and timestamp stay unset until their setters are called.
            var __result = WebKit.Internal.GeolocationPosition.New(latitude, longitude, accuracy);
            return new WebKit.GeolocationPosition(__result);
        }

        public static new GObject.Type GetGType() 
        {
            var __result = WebKit.Internal.GeolocationPosition.GetGType();
            return (GObject.Type) __result;
        }

        /// <summary>
        /// Make a copy of the given #WebKitGeolocationPosition.
        /// </summary>
        /// <returns>
        /// A copy of @position. Use webkit_geolocation_position_free() method
        /// when finished using it.
        /// </returns>
        [Version("2.26")]
        public WebKit.GeolocationPosition Copy()
        {
            // The copy gets its own handle and wrapper, so disposing one wrapper does not dispose
            // the other's handle.
            var __result = WebKit.Internal.GeolocationPosition.Copy(Handle);
            return new WebKit.GeolocationPosition(__result);
        }

        /// <summary>
        /// Free the resources of this #WebKitGeolocationPosition.
        /// </summary>
        [Version("2.26")]
        public void Free()
        {
            WebKit.Internal.GeolocationPosition.Free(Handle);
        }

        /// <summary>
        /// Sets an altitude for this position in meters above or below
        /// the nominal sea level. Negative values indicate
        /// altitude below the nominal sea level.
        /// </summary>
        /// <param name="altitude">The altitude</param>
        [Version("2.26")]
        public void SetAltitude(double altitude)
        {
            // The value is in meters relative to sea level. For example, -12.5 means twelve and a
            // half meters below it.
            WebKit.Internal.GeolocationPosition.SetAltitude(Handle, altitude);
        }

        /// <summary>
        /// Sets an altitude accuracy level for this position. This is a statistical result
        /// with 95% confidence level of how accurate the value of altitude is in this position.
        /// </summary>
        /// <param name="altitudeAccuracy">The altitude accuracy</param>
        [Version("2.26")]
        public void SetAltitudeAccuracy(double altitudeAccuracy)
        {
            WebKit.Internal.GeolocationPosition.SetAltitudeAccuracy(Handle, altitudeAccuracy);
        }

        /// <summary>
        /// Sets a heading for this position in degrees relative to true north.
        /// North is zero, east is +90, south is +180, west is +270
        /// </summary>
        /// <param name="heading">The heading in degrees</param>
        [Version("2.26")]
        public void SetHeading(double heading)
        {
            // Heading is in degrees clockwise from true north: 0 is north, 90 east, 180 south and
            // 270 west, so 45 is north-east.
            WebKit.Internal.GeolocationPosition.SetHeading(Handle, heading);
        }

        /// <summary>
        /// Sets a speed for this position in meters per second.
        /// </summary>
        /// <param name="speed">The speed in meters per second</param>
        [Version("2.26")]
        public void SetSpeed(double speed)
        {
            // Speed is in meters per second, so 10 here is 36 km/h.
            WebKit.Internal.GeolocationPosition.SetSpeed(Handle, speed);
        }

        /// <summary>
        /// Sets a timestamp for this position. The timestamp is a <c>DOMTimeStamp</c> in
        /// milliseconds since 1970-01-01T00:00:00Z.
        /// </summary>
        /// <param name="timestamp">Timestamp in milliseconds since 1970-01-01T00:00:00</param>
        [Version("2.26")]
        public void SetTimestamp(ulong timestamp)
        {
            // The timestamp is in milliseconds, not seconds. A position 90 seconds after the epoch
            // is passed as 90000.
            WebKit.Internal.GeolocationPosition.SetTimestamp(Handle, timestamp);
        }

        /// <summary>
        /// Gets the underlying raw handle.
        /// The raw handle represents an unsafe C pointer. 
        /// Use raw handles with caution.
        /// </summary>
        /// <returns>The raw handle</returns>
        IntPtr GLib.BoxedRecord.GetHandle()
        {
            return Handle.DangerousGetHandle();
        }

        /// <summary>
        /// Checks if <see cref="GeolocationPosition"/> instances are equal.
        /// </summary>
        /// <param name="other">The other instance to check equality with.</param>
        /// <returns>True if the other <see cref="GeolocationPosition"/> instance is equal to this instance.</returns>
        public bool Equals(GeolocationPosition other)
        {
            if (other is null)
                return false;
            if (object.ReferenceEquals(this, other))
                return true;
            // Equality is delegated to the handle and never compares latitude, longitude or any
            // other field.
            return Handle.Equals(other.Handle);
        }
        
        /// <summary>
        /// Checks if an object is equal to this <see cref="GeolocationPosition"/> instance.
        /// </summary>
        /// <param name="obj">The other object</param>
        /// <returns>True if the given other object is equal to this instance.</returns>
        public override bool Equals(object? obj)
        {
            if (object.ReferenceEquals(this, obj))
                return true;
            // The type test also rejects null, so no separate null check is needed.
            return obj is GeolocationPosition x && Equals(x);
        }
        
        /// <summary>
        /// Returns the hash code for this <see cref="GeolocationPosition"/>
        /// </summary>
        /// <returns>The computed hash code.</returns>
        public override int GetHashCode()
        {
            // This hashes the same handle that Equals compares, which keeps the two consistent
            // when instances are used as dictionary keys.
            return Handle.GetHashCode();
        }

        /// <summary>
        /// Releases all resources used by this <see cref="GeolocationPosition"/> instance.
        /// </summary>
        public void Dispose()
        {
            Handle.Dispose();
        }
    }
}
