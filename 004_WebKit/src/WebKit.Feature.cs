namespace WebKit;

using System;
using System.Runtime.Versioning;

/// <summary>
/// The representation of a single experimental or in-development feature of WebKit.
/// 
/// Instances of WebKitFeature represent a runtime feature that can be enabled or
/// disabled at either a per-WebKitWebsiteDataManager or per-WebKitWebView level.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class Feature : GLib.BoxedRecord, global::GObject.GTypeProvider, global::GObject.InstanceFactory, IEquatable<Feature>, IDisposable
{
	public Internal.FeatureOwnedHandle Handle { get; }

	public Feature(Internal.FeatureOwnedHandle handle)
	{
		this.Handle = handle;
		this.Handle.SetMemoryPressure();
	}

	/// <summary>
	/// When ownsHandle is true, the caller's reference is taken over. A borrowed pointer goes
	/// through FromUnowned instead, so a reference the caller still holds is not treated as this
	/// wrapper's own.
	/// </summary>
	static object global::GObject.InstanceFactory.Create(nint handle, bool ownsHandle) => new Feature(ownsHandle ? new Internal.FeatureOwnedHandle(handle) : Internal.FeatureOwnedHandle.FromUnowned(handle));

	/// <summary>
	/// Retrieves the #GType that was registered with GLib for this class.
	/// </summary>
	/// <returns>
	/// The GType.
	/// </returns>
	public static GObject.Type GetGType() => (GObject.Type) WebKit.Internal.Feature.GetGType();

	/// <summary>
	/// Gets the category name of a #WebKitFeature.
	/// </summary>
	/// <returns>
	/// the name of the category
	/// </returns>
	[Version("2.42")]
	public string GetCategory()
	{
		var result = WebKit.Internal.Feature.GetCategory(Handle);
		return result.ConvertToString();
	}

	/// <summary>
	/// Gets the default status of a #WebKitFeature.
	/// </summary>
	/// <returns>
	/// the default status of a #WebKitFeature
	/// </returns>
	[Version("2.42")]
	public bool GetDefaultValue()
	{
		var result = WebKit.Internal.Feature.GetDefaultValue(Handle);
		return result;
	}

	/// <summary>
	/// Gets a URL pointing to a description or tracking bug for a WebKitFeature
	/// </summary>
	/// <returns>
	/// a string with a feature description URL
	/// </returns>
	[Version("2.42")]
	public string? GetDetails()
	{
		// Details and name may be absent, so these two getters return null. The category and
		// identifier getters return non-null strings.
		var result = WebKit.Internal.Feature.GetDetails(Handle);
		var managedResult = result.ConvertToString();
		return managedResult;
	}

	/// <summary>
	/// Gets the identifier name of a #WebKitFeature.
	/// </summary>
	/// <returns>
	/// the identifier name of the feature
	/// </returns>
	[Version("2.42")]
	public string GetIdentifier()
	{
		var result = WebKit.Internal.Feature.GetIdentifier(Handle);
		return result.ConvertToString();
	}

	/// <summary>
	/// Gets the preference name of a #WebKitFeature.
	/// </summary>
	/// <returns>
	/// the preference name of the feature
	/// </returns>
	[Version("2.42")]
	public string? GetName()
	{
		var result = WebKit.Internal.Feature.GetName(Handle);
		var managedResult = result.ConvertToString();
		return managedResult;
	}

	/// <summary>
	/// Gets the development status of a #WebKitFeature.
	/// </summary>
	/// <returns>
	/// the #WebKitFeatureStatus of the feature
	/// </returns>
	[Version("2.42")]
	public WebKit.FeatureStatus GetStatus()
	{
		var result = WebKit.Internal.Feature.GetStatus(Handle);
		return result;
	}

	/// <summary>
	/// Increases the reference count of a #WebKitFeature by one.
	/// </summary>
	/// <returns>
	/// the #WebKitFeature
	/// </returns>
	[Version("2.42")]
	public Feature Ref()
	{
		// The returned handle is wrapped in a new Feature, which gives the caller a second managed
		// object with its own handle.
		var result = WebKit.Internal.Feature.Ref(Handle);
		return new WebKit.Feature(result);
	}

	/// <summary>
	/// Decreases the reference count of @feature by one. If the reference count reaches zero,
	/// @feature is destroyed, and the memory is freed.
	/// </summary>
	[Version("2.42")]
	public void Unref()
	{
		WebKit.Internal.Feature.Unref(Handle);
	}

	/// <summary>
	/// This exposes the raw pointer for marshalling. It does not add a reference.
	/// </summary>
	nint GLib.BoxedRecord.GetHandle() => Handle.DangerousGetHandle();

	/// <summary>
	/// Checks whether the given <see cref="Feature"/> referes to the same underlying object as this.
	/// </summary>
	/// <param name="other">The other <see cref="Feature"/> to compare with.</param>
	/// <returns>Whether the instances are the same.</returns>
	public bool Equals(Feature? other)
	{
		if(other is null) return false;
		if(ReferenceEquals(this, other)) return true;
		// Two Feature wrappers are equal when their handles are equal, even if they are different
		// managed objects.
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
		return obj is Feature other && Equals(other);
	}

	/// <summary>
	/// Returns combined hashcode of underlying object.
	/// </summary>
	/// <returns>Hashcode of underlying Handle.</returns>
	public override int GetHashCode() => Handle.GetHashCode();

	public void Dispose() => Handle.Dispose();
}
