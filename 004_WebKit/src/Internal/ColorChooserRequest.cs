/*
 * Binds the native color chooser request functions: its type id, finishing or cancelling the
 * request, and reading the element rectangle or reading and writing its color. Every call takes
 * the request as a raw pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace WebKit.Internal;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public partial class ColorChooserRequest
{
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_color_chooser_request_get_type")]
    public static extern nuint GetGType();

    [Version("2.8")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_color_chooser_request_cancel")]
    public static extern void Cancel(IntPtr request);

    [Version("2.8")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_color_chooser_request_finish")]
    public static extern void Finish(IntPtr request);

    /// <summary>
    /// Returns nothing; the rectangle comes back through rect, which must refer to writable Gdk
    /// rectangle memory.
    /// </summary>
    [Version("2.8")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_color_chooser_request_get_element_rectangle")]
    public static extern void GetElementRectangle(IntPtr request, Gdk.Internal.RectangleHandle rect);

    [Version("2.8")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_color_chooser_request_get_rgba")]
    public static extern void GetRgba(IntPtr request, Gdk.Internal.RGBAHandle rgba);

    /// <summary>
    /// The color is passed in through rgba, whereas GetRgba above fills the same kind of handle.
    /// </summary>
    [Version("2.8")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_color_chooser_request_set_rgba")]
    public static extern void SetRgba(IntPtr request, Gdk.Internal.RGBAHandle rgba);
}
