/*
 * Declares the native getters of a URI response. Each takes the raw object pointer and returns the
 * value as the native function gives it.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace WebKit.Internal;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public partial class URIResponse
{
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_uri_response_get_type")]
    public static extern nuint GetGType();

    /// <summary>
    /// The length is returned as an unsigned 64-bit value.
    /// </summary>
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_uri_response_get_content_length")]
    public static extern ulong GetContentLength(IntPtr response);

    /// <summary>
    /// The Version attribute marks this as available from 2.6 only. The headers handle is unowned,
    /// so the response keeps ownership.
    /// </summary>
    [Version("2.6")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_uri_response_get_http_headers")]
    public static extern Soup.Internal.MessageHeadersUnownedHandle GetHttpHeaders(IntPtr response);

    /// <summary>
    /// The string handle is non-nullable and unowned, so the text stays owned by the response and
    /// must not be freed here.
    /// </summary>
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_uri_response_get_mime_type")]
    public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetMimeType(IntPtr response);

    /// <summary>
    /// The status code is returned as a raw uint, not as an enum.
    /// </summary>
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_uri_response_get_status_code")]
    public static extern uint GetStatusCode(IntPtr response);

    /// <summary>
    /// Same ownership as GetMimeType: the string belongs to the response.
    /// </summary>
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_uri_response_get_suggested_filename")]
    public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetSuggestedFilename(IntPtr response);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_uri_response_get_uri")]
    public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetUri(IntPtr response);
}
