/*
 * Wraps an owned handle to the find controller's class structure, and hands both equality and
 * hashing to that handle. The parameterless constructor gets a new handle from the handle type's
 * Create.
 */
#nullable enable
using System;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using static GObject.Internal.AffirmationHelper;

namespace WebKit;

[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public sealed class FindControllerClass
{
	public global::WebKit.Internal.FindControllerClassOwnedHandle Handle { get; }

	public FindControllerClass(global::WebKit.Internal.FindControllerClassOwnedHandle handle)
	{
		Handle = handle;
	}



	public FindControllerClass() : this(global::WebKit.Internal.FindControllerClassOwnedHandle.Create())
	{
	}
	public bool Equals(WebKit.FindControllerClass? other)
	{
		// A null argument is never equal. Identical references return true before any handle
		// comparison is made.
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

		return obj is WebKit.FindControllerClass o && Equals(o);
	}

	public override int GetHashCode()
	{
		return Handle.GetHashCode();
	}
}
