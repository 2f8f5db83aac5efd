/*
 * Declares the native entry points for the ITP third-party boxed record: its GType, its domain,
 * its list of first parties, and reference counting. The domain and list come back as unowned
 * handles, so the native side keeps them. Ref returns an owned handle for a new reference.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace WebKit.Internal;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public partial class ITPThirdParty
{
    /// <summary>
    /// GType id that the handle classes pass to the boxed copy and free calls.
    /// </summary>
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_itp_third_party_get_type")]
    public static extern nuint GetGType();

    [Version("2.30")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_itp_third_party_get_domain")]
    public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetDomain(ITPThirdPartyHandle itp_third_party);

    [Version("2.30")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_itp_third_party_get_first_parties")]
    public static extern GLib.Internal.ListUnownedHandle GetFirstParties(ITPThirdPartyHandle itp_third_party);

    [Version("2.30")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_itp_third_party_ref")]
    public static extern ITPThirdPartyOwnedHandle Ref(ITPThirdPartyHandle itp_third_party);

    [Version("2.30")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_itp_third_party_unref")]
    public static extern void Unref(ITPThirdPartyHandle itp_third_party);
}
