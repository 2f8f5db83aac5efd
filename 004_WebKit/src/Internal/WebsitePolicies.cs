/*
 * Exposes the native GType lookup for website policies on platforms other than macOS and Windows.
 */
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace WebKit.Internal;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public partial class WebsitePolicies
{
    /// <summary>
    /// The library name is resolved by the import resolver that WebKit.Module installs.
    /// </summary>
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_website_policies_get_type")]
    public static extern nuint GetGType();
}
