/*
 * Binds the GType lookup and the submit call of the native form submission request, both on a raw
 * pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace WebKit.Internal;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public partial class FormSubmissionRequest
{
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_form_submission_request_get_type")]
    public static extern nuint GetGType();

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_form_submission_request_submit")]
    public static extern void Submit(IntPtr request);
}
