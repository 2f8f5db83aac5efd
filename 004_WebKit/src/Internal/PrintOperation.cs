/*
 * Declares the native calls for a print operation object. They create one for a web view, read or
 * replace its page setup and print settings, and then either print or run a dialog that returns a
 * response value. Every argument and object result is a raw pointer, so callers handle wrapping
 * and lifetime.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace WebKit.Internal;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public partial class PrintOperation
{
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_print_operation_get_type")]
    public static extern nuint GetGType();

    /// <summary>
    /// The new object is returned as a raw pointer; wrapping it in a handle is left to the caller.
    /// </summary>
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_print_operation_new")]
    public static extern IntPtr New(IntPtr web_view);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_print_operation_get_page_setup")]
    public static extern IntPtr GetPageSetup(IntPtr print_operation);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_print_operation_get_print_settings")]
    public static extern IntPtr GetPrintSettings(IntPtr print_operation);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_print_operation_print")]
    public static extern void Print(IntPtr print_operation);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_print_operation_run_dialog")]
    public static extern WebKit.PrintOperationResponse RunDialog(IntPtr print_operation, IntPtr parent);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_print_operation_set_page_setup")]
    public static extern void SetPageSetup(IntPtr print_operation, IntPtr page_setup);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_print_operation_set_print_settings")]
    public static extern void SetPrintSettings(IntPtr print_operation, IntPtr print_settings);
}
