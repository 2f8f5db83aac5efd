/*
 * Wraps an owned handle to the geolocation manager's class structure. The handle is fixed at
 * construction, either passed in or created by the handle type, and it drives both equality and
 * hashing.
 */
#nullable enable
using System;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using static GObject.Internal.AffirmationHelper;

namespace WebKit;

[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public sealed class GeolocationManagerClass
{
	public global::WebKit.Internal.GeolocationManagerClassOwnedHandle Handle { get; }

	public GeolocationManagerClass(global::WebKit.Internal.GeolocationManagerClassOwnedHandle handle)
	{
		Handle = handle;
	}



	public GeolocationManagerClass() : this(global::WebKit.Internal.GeolocationManagerClassOwnedHandle.Create())
	{
	}
	public bool Equals(WebKit.GeolocationManagerClass? other)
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

		return obj is WebKit.GeolocationManagerClass o && Equals(o);
	}

	/// <summary>
	/// The hash is taken from the same Handle that Equals compares, so equal wrappers hash alike as
	/// long as the handle's own Equals and GetHashCode agree.
	/// </summary>
	public override int GetHashCode()
	{
		return Handle.GetHashCode();
	}
}
