/*
 * Lays out the websocket extension manager's class structure, which holds just the parent object
 * class data. It wraps one such structure in SafeHandles: an abstract base that is invalid at zero
 * and compares by address, and an owned subclass that creates a zeroed block in GLib memory or
 * adopts a given pointer.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Sequential)]
	public partial struct WebsocketExtensionManagerClassData
	{
		public GObject.Internal.ObjectClassData ParentClass;
	}

	/// <summary>
	/// Handle to one WebsocketExtensionManagerClass structure; compared by address.
	/// </summary>
	public abstract class WebsocketExtensionManagerClassHandle : SafeHandle
	{
		public override sealed bool IsInvalid => handle == IntPtr.Zero;

		protected WebsocketExtensionManagerClassHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
		{
		}

		public bool Equals(WebsocketExtensionManagerClassHandle? other) => other is not null && handle.Equals(other.handle);

		public override bool Equals(object? obj) => obj is WebsocketExtensionManagerClassHandle other && Equals(other);

		public override int GetHashCode() => handle.GetHashCode();
	}

	public class WebsocketExtensionManagerClassOwnedHandle : WebsocketExtensionManagerClassHandle
	{
		public WebsocketExtensionManagerClassOwnedHandle(IntPtr ptr) : base(true)
		{
			SetHandle(ptr);
		}

		/// <summary>
		/// A zeroed structure in fresh GLib memory, freed with the handle.
		/// </summary>
		public static WebsocketExtensionManagerClassOwnedHandle Create()
		{
			// The size comes from the managed layout, so the block is exactly one
			// WebsocketExtensionManagerClassData.
			var ptr = GLib.Functions.Malloc((UIntPtr) Marshal.SizeOf<WebsocketExtensionManagerClassData>());
			Marshal.StructureToPtr<WebsocketExtensionManagerClassData>(default, ptr, false);
			return new WebsocketExtensionManagerClassOwnedHandle(ptr);
		}

		protected override bool ReleaseHandle()
		{
			// The constructor adopts its pointer as is, so any pointer passed to it must be
			// freeable with GLib's Free.
			GLib.Functions.Free(handle);
			return true;
		}
	}
}
