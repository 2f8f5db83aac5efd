/*
 * Two handle kinds wrap the same pointer type. The unowned kind wraps a pointer without ever
 * releasing it. The owned kind claims ownership but supports neither copying from a pointer nor
 * freeing. NullHandle wraps a zero pointer and is built on first access, then reused.
 */
using System;

namespace WebKit.Internal {
	public class WebViewBasePrivateUnownedHandle : WebViewBasePrivateHandle {
		public static WebViewBasePrivateUnownedHandle NullHandle {
			get {
				return nullHandle ?? (nullHandle = new WebViewBasePrivateUnownedHandle ());
			}
		}
		static WebViewBasePrivateUnownedHandle nullHandle = null;
		internal WebViewBasePrivateUnownedHandle () : base (false)
		{
		}
		
		public WebViewBasePrivateUnownedHandle (IntPtr ptr) : base (false)
		{
			SetHandle (ptr);
		}
		protected override bool ReleaseHandle ()
		{
			throw new System.Exception ("UnownedHandle must not be freed");
		}
	}
	
	public class WebViewBasePrivateOwnedHandle : WebViewBasePrivateHandle {
		internal WebViewBasePrivateOwnedHandle () : base (true)
		{
		}
		
		public WebViewBasePrivateOwnedHandle (IntPtr ptr) : base (true)
		{
			SetHandle (ptr);
		}
		/// <summary>
		/// Always throws, so no owned handle can be made from a borrowed pointer this way.
		/// </summary>
		public static WebViewBasePrivateOwnedHandle FromUnowned (IntPtr ptr)
		{
			throw new System.NotSupportedException ("Can't create a copy of this handle");
		}
		protected override bool ReleaseHandle ()
		{
			throw new System.NotSupportedException ("Can't free this handle");
		}
	}
}
