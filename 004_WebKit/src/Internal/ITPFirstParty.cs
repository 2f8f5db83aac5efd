/*
 * Binds the native ITP first party record through handles. Ref returns an owned handle that holds
 * one more reference, and Unref drops one. The getters read the domain, the last update time and
 * the website data access flag.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace WebKit.Internal;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public partial class ITPFirstParty
{
    /// <summary>
    /// ITPFirstPartyHandle passes this GType to BoxedCopy and BoxedFree.
    /// </summary>
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_itp_first_party_get_type")]
    public static extern nuint GetGType();

    [Version("2.30")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_itp_first_party_get_domain")]
    public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetDomain(ITPFirstPartyHandle itp_first_party);

    /// <summary>
    /// Unowned: the wrapper does not free the returned date-time.
    /// </summary>
    [Version("2.30")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_itp_first_party_get_last_update_time")]
    public static extern GLib.Internal.DateTimeUnownedHandle GetLastUpdateTime(ITPFirstPartyHandle itp_first_party);

    [Version("2.30")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_itp_first_party_get_website_data_access_allowed")]
    public static extern bool GetWebsiteDataAccessAllowed(ITPFirstPartyHandle itp_first_party);

    /// <summary>
    /// Returns a new owned handle, while the argument handle keeps its own reference.
    /// </summary>
    [Version("2.30")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_itp_first_party_ref")]
    public static extern ITPFirstPartyOwnedHandle Ref(ITPFirstPartyHandle itp_first_party);

    [Version("2.30")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_itp_first_party_unref")]
    public static extern void Unref(ITPFirstPartyHandle itp_first_party);
}
