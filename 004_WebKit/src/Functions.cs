/*
 * Exposes WebKit's free functions as static C# methods, each forwarding to the matching entry in
 * WebKit.Internal.Functions. String arguments become owned UTF-8 handles that live only for the
 * call, and string results are converted with ConvertToString. Request objects are passed as raw
 * pointers taken from their handles, while quark and version getters return the native value
 * unchanged.
 */
#nullable enable
using System.Diagnostics.CodeAnalysis;

namespace WebKit;

public static class Functions
{

	public static GLib.Quark DownloadErrorQuark(){
		var result = global::WebKit.Internal.Functions.DownloadErrorQuark();
		return result;
	}

	public static GLib.Quark FaviconDatabaseErrorQuark(){
		var result = global::WebKit.Internal.Functions.FaviconDatabaseErrorQuark();
		return result;
	}

	/// <summary>
	/// Together with the minor and micro getters, this gives the three parts of the runtime library
	/// version, each read by its own native call.
	/// </summary>
	public static uint GetMajorVersion(){
		var result = global::WebKit.Internal.Functions.GetMajorVersion();
		return result;
	}

	public static uint GetMicroVersion(){
		var result = global::WebKit.Internal.Functions.GetMicroVersion();
		return result;
	}

	public static uint GetMinorVersion(){
		var result = global::WebKit.Internal.Functions.GetMinorVersion();
		return result;
	}

	public static GLib.Quark JavascriptErrorQuark(){
		var result = global::WebKit.Internal.Functions.JavascriptErrorQuark();
		return result;
	}
	/// <summary>
	/// The VersionAttribute records the library version that first offers this function. The body
	/// makes no version check of its own before calling into native code.
	/// </summary>
	[global::WebKit.VersionAttribute("2.40")]
	public static GLib.Quark MediaErrorQuark(){
		var result = global::WebKit.Internal.Functions.MediaErrorQuark();
		return result;
	}
	/// <summary>
	/// Get a human-readable string with the media key system permission name.
	/// </summary>
	/// <param name="request">a `WebKitMediaKeySystemPermissionRequest`</param>
	/// <returns>the permission name</returns>
	[global::WebKit.VersionAttribute("2.32")]
	public static string MediaKeySystemPermissionGetName(global::WebKit.MediaKeySystemPermissionRequest request){
		// DangerousGetHandle hands over the raw pointer without adding a reference, so the request
		// must stay alive until this call returns. The native string result is then converted to a
		// managed string.
		var result = global::WebKit.Internal.Functions.MediaKeySystemPermissionGetName(request.Handle.DangerousGetHandle());
		return result.ConvertToString();
	}

	public static GLib.Quark NetworkErrorQuark(){
		var result = global::WebKit.Internal.Functions.NetworkErrorQuark();
		return result;
	}

	public static GLib.Quark PolicyErrorQuark(){
		var result = global::WebKit.Internal.Functions.PolicyErrorQuark();
		return result;
	}

	public static GLib.Quark PrintErrorQuark(){
		var result = global::WebKit.Internal.Functions.PrintErrorQuark();
		return result;
	}

	public static GLib.Quark SnapshotErrorQuark(){
		var result = global::WebKit.Internal.Functions.SnapshotErrorQuark();
		return result;
	}
	/// <param name="uri">`URI` that should be displayed to user</param>
	/// <returns>a newly allocated string holding the URI convenient for displaying</returns>
	[global::WebKit.VersionAttribute("2.24")]
	public static string UriForDisplay(string uri){
		// The using declaration disposes the UTF-8 handle when the method exits, which is after
		// the native call and the conversion of its result have both run.
		using var uri_native = global::GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(uri);
		var result = global::WebKit.Internal.Functions.UriForDisplay(uri_native);
		return result.ConvertToString();
	}

	public static GLib.Quark UserContentFilterErrorQuark(){
		var result = global::WebKit.Internal.Functions.UserContentFilterErrorQuark();
		return result;
	}
	/// <summary>
	/// Returns whether this request asks access to the audio device.
	/// </summary>
	/// <param name="request">a `WebKitUserMediaPermissionRequest`</param>
	[global::WebKit.VersionAttribute("2.8")]
	public static bool UserMediaPermissionIsForAudioDevice(global::WebKit.UserMediaPermissionRequest request){
		// The native result is returned unchanged and nothing is cached, so each call queries the
		// request again.
		var gBoolean = global::WebKit.Internal.Functions.UserMediaPermissionIsForAudioDevice(request.Handle.DangerousGetHandle());
		return gBoolean;
	}
	/// <summary>
	/// Returns whether this request asks access to the display device.
	/// </summary>
	/// <param name="request">a `WebKitUserMediaPermissionRequest`</param>
	[global::WebKit.VersionAttribute("2.34")]
	public static bool UserMediaPermissionIsForDisplayDevice(global::WebKit.UserMediaPermissionRequest request){
		var gBoolean = global::WebKit.Internal.Functions.UserMediaPermissionIsForDisplayDevice(request.Handle.DangerousGetHandle());
		return gBoolean;
	}
	/// <summary>
	/// Returns whether this request asks access to the video device.
	/// </summary>
	/// <param name="request">a `WebKitUserMediaPermissionRequest`</param>
	[global::WebKit.VersionAttribute("2.8")]
	public static bool UserMediaPermissionIsForVideoDevice(global::WebKit.UserMediaPermissionRequest request){
		var gBoolean = global::WebKit.Internal.Functions.UserMediaPermissionIsForVideoDevice(request.Handle.DangerousGetHandle());
		return gBoolean;
	}

	/// <summary>
	/// Like the other quark getters, this returns the error domain identifier straight from the
	/// native call.
	/// </summary>
	public static GLib.Quark UserMessageErrorQuark(){
		var result = global::WebKit.Internal.Functions.UserMessageErrorQuark();
		return result;
	}
	[global::WebKit.VersionAttribute("2.52")]
	public static GLib.Quark WebExtensionErrorQuark(){
		var result = global::WebKit.Internal.Functions.WebExtensionErrorQuark();
		return result;
	}
	[global::WebKit.VersionAttribute("2.48")]
	public static GLib.Quark WebExtensionMatchPatternErrorQuark(){
		var result = global::WebKit.Internal.Functions.WebExtensionMatchPatternErrorQuark();
		return result;
	}
	/// <param name="urlScheme">a URL scheme name</param>
	[global::WebKit.VersionAttribute("2.48")]
	public static void WebExtensionMatchPatternRegisterCustomURLScheme(string urlScheme){
		// The scheme name is marshalled to an owned UTF-8 handle, which is released when the
		// method returns.
		using var urlScheme_native = global::GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(urlScheme);
		global::WebKit.Internal.Functions.WebExtensionMatchPatternRegisterCustomURLScheme(urlScheme_native);
	}
	/// <param name="urlScheme">a URL scheme name</param>
	[global::WebKit.VersionAttribute("2.52")]
	public static void WebExtensionMatchPatternRegisterCustomUrlScheme(string urlScheme){
		// This forwards to its own native entry, separate from the one used by the method above,
		// whose name differs only in the casing of URL.
		using var urlScheme_native = global::GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(urlScheme);
		global::WebKit.Internal.Functions.WebExtensionMatchPatternRegisterCustomUrlScheme(urlScheme_native);
	}

}
