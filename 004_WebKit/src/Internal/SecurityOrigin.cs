/*
 * Imports only the native GType getter, which the security origin handles use for boxed copy and
 * free.
 */
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace WebKit.Internal;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public partial class SecurityOrigin
{
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_security_origin_get_type")]
    public static extern nuint GetGType();
}
