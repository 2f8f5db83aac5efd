/*
 * Owns one GLib-allocated WebViewBaseClassData block. Create fills a fresh block with a default
 * struct, CopyTo and UnownedCopy duplicate its contents elsewhere, and ReleaseHandle frees the
 * block with GLib when the handle is disposed or finalised.
 */
using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal {
	public class WebViewBaseClassOwnedHandle : WebViewBaseClassHandle {
		internal WebViewBaseClassOwnedHandle () : base (true)
		{
		}
		
		public WebViewBaseClassOwnedHandle (IntPtr ptr) : base (true)
		{
			SetHandle (ptr);
		}
		public static WebViewBaseClassOwnedHandle Create ()
		{
			IntPtr ptr = GLib.Functions.Malloc ((nuint) Marshal.SizeOf<WebViewBaseClassData>());
			Marshal.StructureToPtr (new WebViewBaseClassData (), ptr, false);
			return new WebViewBaseClassOwnedHandle (ptr);
		}
		
		public void CopyTo (IntPtr ptr)
		{
			// fDeleteOld is false, so whatever the target held is overwritten without being
			// released.
			Marshal.StructureToPtr( Marshal.PtrToStructure<WebViewBaseClassData>(handle), ptr, false);
		}
		public WebViewBaseClassUnownedHandle UnownedCopy ()
		{
			var size = Marshal.SizeOf<WebViewBaseClassData>();
			var ptr = GLib.Functions.Memdup2 (handle, (nuint)size);
			return new WebViewBaseClassUnownedHandle (ptr);
		}
		protected override bool ReleaseHandle ()
		{
			GLib.Functions.Free (handle);
			return true;
		}
	}
}
