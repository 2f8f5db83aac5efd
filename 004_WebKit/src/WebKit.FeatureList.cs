namespace WebKit;

using System;
using System.Runtime.Versioning;

/// <summary>
/// The list of #WebKitFeatures provided by libWebKit.
/// 
/// Intances of WebKitFeatureList represent the set of all features provided by the
/// current WebKitWebKitWebsiteDataManager. Each #WebKitFeature has a possible boolean value that
/// represents if it should be activated or not in a WebKitWebsiteDataManager or
/// WebKitWebView.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class FeatureList : GLib.BoxedRecord, global::GObject.GTypeProvider, global::GObject.InstanceFactory, IEquatable<FeatureList>, IDisposable
{
	/// <summary>
	/// Equality, hashing and Dispose all go through this handle.
	/// </summary>
	public Internal.FeatureListOwnedHandle Handle { get; }

	public FeatureList(Internal.FeatureListOwnedHandle handle)
	{
		this.Handle = handle;
		this.Handle.SetMemoryPressure();
	}

	/// <summary>
	/// When ownsHandle is true, the caller's reference is taken over. A borrowed pointer goes
	/// through FromUnowned, so a reference the caller still holds is not treated as this wrapper's
	/// own.
	/// </summary>
	static object global::GObject.InstanceFactory.Create(nint handle, bool ownsHandle) => new FeatureList(ownsHandle ? new Internal.FeatureListOwnedHandle(handle) : Internal.FeatureListOwnedHandle.FromUnowned(handle));

	/// <summary>
	/// Retrieves the #GType that was registered with GLib for this class.
	/// </summary>
	/// <returns>
	/// The GType.
	/// </returns>
	public static GObject.Type GetGType() => (GObject.Type) WebKit.Internal.FeatureList.GetGType();

	/// <summary>
	/// Gets the #WebKitFeature at the given index in @list. You can use
	/// webkit_feature_list_get_length() to get the total number of #WebKitFeature
	/// provided in a #WebKitFeatureList.
	/// </summary>
	/// <param name="index">
	/// index of the feature
	/// </param>
	/// <returns>
	/// the #WebKitFeature at given @index
	/// </returns>
	[Version("2.42")]
	public WebKit.Feature Get(nuint index)
	{
		// Valid indexes run from 0 to GetLength() - 1; for example, a length of 3 allows 0, 1 and
		// 2. OwnedCopy gives the returned Feature a handle of its own instead of the list's
		// element pointer.
		var result = WebKit.Internal.FeatureList.Get(Handle, index).OwnedCopy();
		return new WebKit.Feature(result);
	}

	/// <summary>
	/// Gets the number of #WebKitFeature in a #WebKitFeatureList.
	/// </summary>
	/// <returns>
	/// the number of #WebKitFeature in @list
	/// </returns>
	public nuint GetLength()
	{
		// The length is a nuint, so loop with a nuint index to avoid casts when calling Get.
		var result = WebKit.Internal.FeatureList.GetLength(Handle);
		return result;
	}

	/// <summary>
	/// Increases the reference count of a #WebKitFeatureList by one.
	/// </summary>
	/// <returns>
	/// the #WebKitFeatureList
	/// </returns>
	[Version("2.42")]
	public FeatureList Ref()
	{
		var result = WebKit.Internal.FeatureList.Ref(Handle);
		return new WebKit.FeatureList(result);
	}

	/// <summary>
	/// Decreases the reference count of @list by one. When reaching zero reference
	/// counts, @list is destroyed, and the memory is freed.
	/// </summary>
	[Version("2.42")]
	public void Unref()
	{
		WebKit.Internal.FeatureList.Unref(Handle);
	}

	/// <summary>
	/// This exposes the raw pointer for marshalling. It does not add a reference.
	/// </summary>
	nint GLib.BoxedRecord.GetHandle() => Handle.DangerousGetHandle();

	/// <summary>
	/// Checks whether the given <see cref="FeatureList"/> referes to the same underlying object as this.
	/// </summary>
	/// <param name="other">The other <see cref="FeatureList"/> to compare with.</param>
	/// <returns>Whether the instances are the same.</returns>
	public bool Equals(FeatureList? other)
	{
		if(other is null) return false;
		if(ReferenceEquals(this, other)) return true;
		// A null argument is never equal. Otherwise lists are equal when their handles are equal,
		// and GetHashCode uses the same handle.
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
		return obj is FeatureList other && Equals(other);
	}

	/// <summary>
	/// Returns combined hashcode of underlying object.
	/// </summary>
	/// <returns>Hashcode of underlying Handle.</returns>
	public override int GetHashCode() => Handle.GetHashCode();

	public void Dispose() => Handle.Dispose();
}
