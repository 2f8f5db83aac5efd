/*
 * Wraps an owned handle to the geolocation permission request's class structure and gives value
 * equality over that handle. Handle is read-only, so the handle an instance compares by never
 * changes.
 */
#nullable enable
using System;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using static GObject.Internal.AffirmationHelper;

namespace WebKit;

[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public sealed class GeolocationPermissionRequestClass
{
	public global::WebKit.Internal.GeolocationPermissionRequestClassOwnedHandle Handle { get; }

	public GeolocationPermissionRequestClass(global::WebKit.Internal.GeolocationPermissionRequestClassOwnedHandle handle)
	{
		Handle = handle;
	}



	/// <summary>
	/// Builds a wrapper around a new handle from the handle type's Create. Two wrappers built this
	/// way are equal only if their handles compare equal.
	/// </summary>
	public GeolocationPermissionRequestClass() : this(global::WebKit.Internal.GeolocationPermissionRequestClassOwnedHandle.Create())
	{
	}
	public bool Equals(WebKit.GeolocationPermissionRequestClass? other)
	{
		if(other is null)
			return false;

		if(ReferenceEquals(this, other))
			return true;

		return Handle.Equals(other.Handle);
	}

	public override bool Equals(object? obj)
	{
		if(ReferenceEquals(this, obj))
			return true;

		return obj is WebKit.GeolocationPermissionRequestClass o && Equals(o);
	}

	public override int GetHashCode()
	{
		return Handle.GetHashCode();
	}
}
