/*
 * Binds read-only queries on a native hit test result through its raw pointer. GetContext returns
 * the context flags as a plain uint, and each ContextIs call answers for one of those flags, so a
 * caller can test one kind without decoding the bits. The URI, label and title getters return
 * unowned string handles that the wrapper never frees. Each getter applies only when its matching
 * context is present, for example GetLinkUri for a link.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace WebKit.Internal;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public partial class HitTestResult
{
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_hit_test_result_get_type")]
    public static extern nuint GetGType();

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_hit_test_result_context_is_editable")]
    public static extern bool ContextIsEditable(IntPtr hit_test_result);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_hit_test_result_context_is_image")]
    public static extern bool ContextIsImage(IntPtr hit_test_result);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_hit_test_result_context_is_link")]
    public static extern bool ContextIsLink(IntPtr hit_test_result);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_hit_test_result_context_is_media")]
    public static extern bool ContextIsMedia(IntPtr hit_test_result);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_hit_test_result_context_is_scrollbar")]
    public static extern bool ContextIsScrollbar(IntPtr hit_test_result);

    /// <summary>
    /// Tagged 2.8, unlike the other context checks in this class.
    /// </summary>
    [Version("2.8")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_hit_test_result_context_is_selection")]
    public static extern bool ContextIsSelection(IntPtr hit_test_result);

    /// <summary>
    /// Returns the raw flag bits, with no enum conversion in this binding.
    /// </summary>
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_hit_test_result_get_context")]
    public static extern uint GetContext(IntPtr hit_test_result);

    /// <summary>
    /// Unowned: read or copy the text, because the wrapper does not free it.
    /// </summary>
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_hit_test_result_get_image_uri")]
    public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetImageUri(IntPtr hit_test_result);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_hit_test_result_get_link_label")]
    public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetLinkLabel(IntPtr hit_test_result);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_hit_test_result_get_link_title")]
    public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetLinkTitle(IntPtr hit_test_result);

    /// <summary>
    /// Goes with ContextIsLink; the label and the title come from separate calls.
    /// </summary>
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_hit_test_result_get_link_uri")]
    public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetLinkUri(IntPtr hit_test_result);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_hit_test_result_get_media_uri")]
    public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetMediaUri(IntPtr hit_test_result);
}
