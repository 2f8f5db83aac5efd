namespace WebKit;

using System;
using System.Runtime.Versioning;

/// <summary>
/// A JavaScript source that a user content manager injects into the pages of its views.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class UserScript : GLib.BoxedRecord, global::GObject.GTypeProvider, global::GObject.InstanceFactory, IDisposable
{
	public Internal.UserScriptOwnedHandle Handle { get; }

	public UserScript(Internal.UserScriptOwnedHandle handle)
	{
		this.Handle = handle;
		this.Handle.SetMemoryPressure();
	}

	static object global::GObject.InstanceFactory.Create(nint handle, bool ownsHandle) => new UserScript(ownsHandle ? new Internal.UserScriptOwnedHandle(handle) : Internal.UserScriptOwnedHandle.FromUnowned(handle));

	public static GObject.Type GetGType() => (GObject.Type) WebKit.Internal.UserScript.GetGType();

	/// <summary>
	/// Creates a new user script. The lists hold URI patterns such as "miritia://app/*"; with no
	/// allow list the script goes into every page, and a page the block list matches never gets it.
	/// </summary>
	/// <param name="source">Source code of the user script.</param>
	/// <param name="injectedFrames">a #WebKitUserContentInjectedFrames value</param>
	/// <param name="injectionTime">a #WebKitUserScriptInjectionTime value</param>
	/// <param name="allowList">An allow_list of URI patterns or %NULL</param>
	/// <param name="blockList">A block_list of URI patterns or %NULL</param>
	public static UserScript New(string source, WebKit.UserContentInjectedFrames injectedFrames, WebKit.UserScriptInjectionTime injectionTime, string[]? allowList, string[]? blockList)
	{
		using var source_Native = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(source);
		// The shared null handle is never disposed here; only the copies made for the call are.
		using var allowList_Native = allowList is null ? null : GLib.Internal.Utf8StringArrayNullTerminatedOwnedHandle.Create(allowList);
		using var blockList_Native = blockList is null ? null : GLib.Internal.Utf8StringArrayNullTerminatedOwnedHandle.Create(blockList);
		var result = WebKit.Internal.UserScript.New(source_Native, injectedFrames, injectionTime,
			(GLib.Internal.Utf8StringArrayNullTerminatedHandle?) allowList_Native ?? GLib.Internal.Utf8StringArrayNullTerminatedUnownedHandle.NullHandle,
			(GLib.Internal.Utf8StringArrayNullTerminatedHandle?) blockList_Native ?? GLib.Internal.Utf8StringArrayNullTerminatedUnownedHandle.NullHandle);
		return new UserScript(result);
	}

	nint GLib.BoxedRecord.GetHandle() => Handle.DangerousGetHandle();

	public void Dispose() => Handle.Dispose();
}
