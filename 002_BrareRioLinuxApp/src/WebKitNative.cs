using System.Runtime.InteropServices;
using Gio;
using GObject;

using WebKit;

namespace BrareRio.Linux.App;

/// <summary>The two reads WebKit does not expose: the address of a view, and the
/// body a page posted. Isolated here because the package has no bindings for either.</summary>
internal static partial class WebKitNative
{
    // The shipped WebKit library, not the unnumbered development symlink, which only a
    // developer package carries; the import must resolve on the machine that runs it.
    private const string WebKitLib = "libwebkitgtk-6.0.so.4";

    [LibraryImport(WebKitLib)]
    private static partial nint webkit_web_view_get_uri(nint view);

    [LibraryImport(WebKitLib)]
    private static partial nint webkit_uri_scheme_request_get_http_body(nint request);

    /// <summary>
    /// The string belongs to the view, so it is copied and never freed here. A null address gives
    /// null.
    /// </summary>
    public static string? Uri(WebView view) =>
        Marshal.PtrToStringUTF8(webkit_web_view_get_uri(view.Handle.DangerousGetHandle()));

    public static InputStream? HttpBody(URISchemeRequest request)
    {
        var handle = webkit_uri_scheme_request_get_http_body(request.Handle.DangerousGetHandle());
        // Keeps the request's wrapper, and the native handle it owns, alive until the call has
        // returned.
        GC.KeepAlive(request);
        // The true hands the returned reference to the wrapper, which releases it. A null body
        // yields null.
        return (InputStream?) GObject.Internal.InstanceWrapper.WrapNullableHandle<InputStream>(handle, true);
    }
}
