/*
 * Declares the native calls for a response policy decision: its GType, the request and response it
 * concerns, and two bool queries. The request and response come back as raw pointers.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace WebKit.Internal;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public partial class ResponsePolicyDecision
{
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_response_policy_decision_get_type")]
    public static extern nuint GetGType();

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_response_policy_decision_get_request")]
    public static extern IntPtr GetRequest(IntPtr decision);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_response_policy_decision_get_response")]
    public static extern IntPtr GetResponse(IntPtr decision);

    /// <summary>
    /// This entry point is marked for version 2.40, newer than the others here. The library must
    /// export the symbol, or the first call fails with an entry point error.
    /// </summary>
    [Version("2.40")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_response_policy_decision_is_main_frame_main_resource")]
    public static extern bool IsMainFrameMainResource(IntPtr decision);

    [Version("2.4")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_response_policy_decision_is_mime_type_supported")]
    public static extern bool IsMimeTypeSupported(IntPtr decision);
}
