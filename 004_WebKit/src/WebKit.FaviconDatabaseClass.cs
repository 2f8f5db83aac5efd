namespace WebKit;

using System;
using System.Runtime.Versioning;

/// <summary>
/// A database for retrieving the favicon of websites
/// 
/// A database used to store icons associated with pages and iconURL pairs. To
/// get the default
/// #WebKitFaviconDatabase, call webkit_web_context_get_favicon_database().
/// 
/// This database speeds up the access to the favicon by loading it from a cache
/// rather than starting from the favicon URL first. See
/// webkit_web_view_get_favicon() to get the favicon of a #WebKitWebView.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class FaviconDatabaseClass
{
	/// <summary>
	/// Equality and hashing both go through this handle, so two wrappers over the same handle
	/// compare equal.
	/// </summary>
	public Internal.FaviconDatabaseClassOwnedHandle Handle { get; }

	public FaviconDatabaseClass(Internal.FaviconDatabaseClassOwnedHandle handle)
	{
		this.Handle = handle;
	}
	/// <summary>
	/// This allocates a fresh native struct through Create instead of wrapping an existing one.
	/// </summary>
	public FaviconDatabaseClass() : this(Internal.FaviconDatabaseClassOwnedHandle.Create()) { }

	/// <summary>
	/// Checks whether the given <see cref="FaviconDatabaseClass"/> referes to the same underlying object as this.
	/// </summary>
	/// <param name="other">The other <see cref="FaviconDatabaseClass"/> to compare with.</param>
	/// <returns>Whether the instances are the same.</returns>
	public bool Equals(FaviconDatabaseClass? other)
	{
		// A null argument is never equal. After the reference check, equality falls back to the
		// handle, so GetHashCode must keep using Handle to stay consistent with Equals.
		if(other is null) return false;
		if(ReferenceEquals(this, other)) return true;
		return Handle.Equals(other.Handle);
	}

	/// <summary>
	/// Checks whether the given <see cref="object"/> referes to the same underlying object as this.
	/// </summary>
	/// <param name="obj">The other <see cref="object"/> to compare with.</param>
	/// <returns>Whether the instances are the same.</returns>
	public override bool Equals(object? obj)
	{
		if(ReferenceEquals(this, obj)) return true;
		return obj is FaviconDatabaseClass other && Equals(other);
	}

	/// <summary>
	/// Returns combined hashcode of underlying object.
	/// </summary>
	/// <returns>Hashcode of underlying Handle.</returns>
	public override int GetHashCode() => Handle.GetHashCode();
}
