/*
 * Binds the native feature list functions: type id, length, indexed access and reference counting,
 * all taking a FeatureListHandle.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace WebKit.Internal;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public partial class FeatureList
{
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_feature_list_get_type")]
    public static extern nuint GetGType();

    /// <summary>
    /// The returned feature is unowned: disposing its handle never calls BoxedFree; OwnedCopy gives
    /// an independent owned handle.
    /// </summary>
    [Version("2.42")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_feature_list_get")]
    public static extern FeatureUnownedHandle Get(FeatureListHandle feature_list, nuint index);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_feature_list_get_length")]
    public static extern nuint GetLength(FeatureListHandle feature_list);

    /// <summary>
    /// Ref wraps the new reference as an owned handle.
    /// </summary>
    [Version("2.42")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_feature_list_ref")]
    public static extern FeatureListOwnedHandle Ref(FeatureListHandle feature_list);

    [Version("2.42")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_feature_list_unref")]
    public static extern void Unref(FeatureListHandle feature_list);
}
