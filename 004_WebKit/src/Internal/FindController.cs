/*
 * Binds the native find controller as static P/Invoke calls on a raw controller pointer. Search
 * text goes in as a non-nullable UTF-8 handle, and the options and match limit go in as plain uint
 * values. A search is started with Search, stepped with SearchNext or SearchPrevious, and ended
 * with SearchFinish.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace WebKit.Internal;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public partial class FindController
{
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_find_controller_get_type")]
    public static extern nuint GetGType();

    /// <summary>
    /// Returns nothing, so the match count does not come back through this call.
    /// </summary>
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_find_controller_count_matches")]
    public static extern void CountMatches(IntPtr find_controller, GLib.Internal.NonNullableUtf8StringHandle search_text, uint find_options, uint max_match_count);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_find_controller_get_max_match_count")]
    public static extern uint GetMaxMatchCount(IntPtr find_controller);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_find_controller_get_options")]
    public static extern uint GetOptions(IntPtr find_controller);

    /// <summary>
    /// Unowned: the wrapper does not free the returned string.
    /// </summary>
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_find_controller_get_search_text")]
    public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetSearchText(IntPtr find_controller);

    /// <summary>
    /// Returns the raw web view pointer with no handle wrapping.
    /// </summary>
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_find_controller_get_web_view")]
    public static extern IntPtr GetWebView(IntPtr find_controller);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_find_controller_search")]
    public static extern void Search(IntPtr find_controller, GLib.Internal.NonNullableUtf8StringHandle search_text, uint find_options, uint max_match_count);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_find_controller_search_finish")]
    public static extern void SearchFinish(IntPtr find_controller);

    /// <summary>
    /// Takes no search text, so it continues from the state an earlier Search left behind.
    /// </summary>
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_find_controller_search_next")]
    public static extern void SearchNext(IntPtr find_controller);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_find_controller_search_previous")]
    public static extern void SearchPrevious(IntPtr find_controller);
}
