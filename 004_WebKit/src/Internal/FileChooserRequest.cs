/*
 * Binds the native file chooser request as static P/Invoke calls on a raw request pointer. The
 * MIME type and selected file lists come back as unowned string array handles, so the wrapper
 * never frees them.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace WebKit.Internal;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public partial class FileChooserRequest
{
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_file_chooser_request_get_type")]
    public static extern nuint GetGType();

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_file_chooser_request_cancel")]
    public static extern void Cancel(IntPtr request);

    /// <summary>
    /// Unowned: the wrapper does not free the returned array.
    /// </summary>
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_file_chooser_request_get_mime_types")]
    public static extern GLib.Internal.Utf8StringArrayNullTerminatedUnownedHandle GetMimeTypes(IntPtr request);

    /// <summary>
    /// Returns a raw pointer with no handle wrapping.
    /// </summary>
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_file_chooser_request_get_mime_types_filter")]
    public static extern IntPtr GetMimeTypesFilter(IntPtr request);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_file_chooser_request_get_select_multiple")]
    public static extern bool GetSelectMultiple(IntPtr request);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_file_chooser_request_get_selected_files")]
    public static extern GLib.Internal.Utf8StringArrayNullTerminatedUnownedHandle GetSelectedFiles(IntPtr request);

    /// <summary>
    /// The file list goes in as a null-terminated UTF-8 string array handle.
    /// </summary>
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_file_chooser_request_select_files")]
    public static extern void SelectFiles(IntPtr request, GLib.Internal.Utf8StringArrayNullTerminatedHandle files);
}
