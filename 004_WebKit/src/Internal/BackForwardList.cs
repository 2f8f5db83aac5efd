/*
 * Declares native entry points for reading a navigation history list. The item getters return
 * plain IntPtr values, so no ownership or release is attached to the returned items, and callers
 * wrap them as needed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Runtime.InteropServices;

namespace WebKit.Internal {
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public class BackForwardList {
		[DllImport ("WebKit", EntryPoint = "webkit_back_forward_list_get_type")]
		public static extern nuint GetGType();
		
		[DllImport ("WebKit", EntryPoint = "webkit_back_forward_list_get_back_item")]
		public static extern IntPtr GetBackItem(IntPtr /* WebKitBackForwardList* */ backForwardList);
		
		[DllImport ("WebKit", EntryPoint = "webkit_back_forward_list_get_current_item")]
		public static extern IntPtr GetCurrentItem(IntPtr /* WebKitBackForwardList* */ backForwardList);
		
		[DllImport ("WebKit", EntryPoint = "webkit_back_forward_list_get_forward_item")]
		public static extern IntPtr GetForwardItem(IntPtr /* WebKitBackForwardList* */ backForwardList);
		
		[DllImport ("WebKit", EntryPoint = "webkit_back_forward_list_get_length")]
		public static extern uint GetLength(IntPtr /* WebKitBackForwardList* */ backForwardList);
		
		/// <summary>
		/// Takes a signed int index, whereas GetLength reports the count as uint, so moving between
		/// the two needs a cast.
		/// </summary>
		[DllImport ("WebKit", EntryPoint = "webkit_back_forward_list_get_nth_item")]
		public static extern IntPtr GetNthItem(IntPtr /* WebKitBackForwardList* */ backForwardList, int index);
	}
}
