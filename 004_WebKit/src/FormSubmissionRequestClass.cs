/*
 * Holds an owned handle to the form submission request's class structure and compares instances
 * through it. Equals and GetHashCode both read Handle, and the parameterless constructor takes a
 * new handle from Create.
 */
#nullable enable
using System;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using static GObject.Internal.AffirmationHelper;

namespace WebKit;

[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public sealed class FormSubmissionRequestClass
{
	public global::WebKit.Internal.FormSubmissionRequestClassOwnedHandle Handle { get; }

	public FormSubmissionRequestClass(global::WebKit.Internal.FormSubmissionRequestClassOwnedHandle handle)
	{
		Handle = handle;
	}



	public FormSubmissionRequestClass() : this(global::WebKit.Internal.FormSubmissionRequestClassOwnedHandle.Create())
	{
	}
	public bool Equals(WebKit.FormSubmissionRequestClass? other)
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

		// An object of any other type, or null, fails the pattern match and yields false. A
		// matching one goes on to the typed Equals.
		return obj is WebKit.FormSubmissionRequestClass o && Equals(o);
	}

	public override int GetHashCode()
	{
		return Handle.GetHashCode();
	}
}
