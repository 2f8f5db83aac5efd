/*
 * Binds the native functions of the boxed Feature record: type id, reference counting, and
 * read-only accessors for its strings, default value and status. Every accessor takes a
 * FeatureHandle, so owned and unowned handles both work.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace WebKit.Internal;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public partial class Feature
{
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_feature_get_type")]
    public static extern nuint GetGType();

    /// <summary>
    /// String results are unowned, so the native side keeps them; category and identifier use the
    /// non-nullable type, while details and name may be null.
    /// </summary>
    [Version("2.42")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_feature_get_category")]
    public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetCategory(FeatureHandle feature);

    [Version("2.42")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_feature_get_default_value")]
    public static extern bool GetDefaultValue(FeatureHandle feature);

    [Version("2.42")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_feature_get_details")]
    public static extern GLib.Internal.NullableUtf8StringUnownedHandle GetDetails(FeatureHandle feature);

    [Version("2.42")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_feature_get_identifier")]
    public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetIdentifier(FeatureHandle feature);

    [Version("2.42")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_feature_get_name")]
    public static extern GLib.Internal.NullableUtf8StringUnownedHandle GetName(FeatureHandle feature);

    /// <summary>
    /// Status comes back directly as the managed FeatureStatus enum.
    /// </summary>
    [Version("2.42")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_feature_get_status")]
    public static extern WebKit.FeatureStatus GetStatus(FeatureHandle feature);

    /// <summary>
    /// The extra reference is wrapped as an owned handle, whose release frees it through BoxedFree.
    /// </summary>
    [Version("2.42")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_feature_ref")]
    public static extern FeatureOwnedHandle Ref(FeatureHandle feature);

    [Version("2.42")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_feature_unref")]
    public static extern void Unref(FeatureHandle feature);
}
