namespace WebKit;

using System;
using System.Runtime.Versioning;

/// <summary>
/// File chooser request
/// 
/// Instances of WebKitFileChooserRequest are created when a file chooser
/// dialog is to be shown, e.g. because the user activated an
/// HTML file input element.
/// App can cancel the request or proceed with it asynchronously
/// or immediately. The default signal handler for the
/// #WebKitWebView::run-file-chooser signal will proceed
/// with the request asynchronously (i.e. it calls #GtkDialog::response in an
/// idle loop), to allow applications that don't handle it
/// still to work without blocking the dialog runloop.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class FileChooserRequestClass
{
	/// <summary>
	/// Equality and hashing both go through this handle, so two wrappers over the same handle
	/// compare equal.
	/// </summary>
	public Internal.FileChooserRequestClassOwnedHandle Handle { get; }

	public FileChooserRequestClass(Internal.FileChooserRequestClassOwnedHandle handle)
	{
		this.Handle = handle;
	}
	/// <summary>
	/// This allocates a fresh native struct through Create instead of wrapping an existing one.
	/// </summary>
	public FileChooserRequestClass() : this(Internal.FileChooserRequestClassOwnedHandle.Create()) { }

	/// <summary>
	/// Checks whether the given <see cref="FileChooserRequestClass"/> referes to the same underlying object as this.
	/// </summary>
	/// <param name="other">The other <see cref="FileChooserRequestClass"/> to compare with.</param>
	/// <returns>Whether the instances are the same.</returns>
	public bool Equals(FileChooserRequestClass? other)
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
		return obj is FileChooserRequestClass other && Equals(other);
	}

	/// <summary>
	/// Returns combined hashcode of underlying object.
	/// </summary>
	/// <returns>Hashcode of underlying Handle.</returns>
	public override int GetHashCode() => Handle.GetHashCode();
}
