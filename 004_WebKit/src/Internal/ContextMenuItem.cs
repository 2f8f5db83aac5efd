/*
 * Declares raw P/Invoke bindings to the native WebKit context menu item functions, which take and
 * return bare item pointers. The constructors make a new item from a stock action, from a GAction
 * with a label and target, from a label with a submenu, or as a separator. The getters read the
 * action, target, title, submenu and separator state. The Version attributes record the native
 * version each entry needs, and the class is marked unsupported on macOS and Windows.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
#nullable enable
namespace WebKit.Internal {
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public class ContextMenuItem {
		[DllImport("WebKit", EntryPoint = "webkit_context_menu_item_get_type")]
		public static extern nuint GetGType();

		[DllImport("WebKit", EntryPoint = "webkit_context_menu_item_get_gaction")]
		[Version("2.18")]
		public static extern IntPtr GetGaction(IntPtr item);

		[DllImport("WebKit", EntryPoint = "webkit_context_menu_item_get_gaction_target")]
		[Version("2.52")]
		public static extern GLib.Internal.VariantUnownedHandle GetGactionTarget(IntPtr item);

		[DllImport("WebKit", EntryPoint = "webkit_context_menu_item_get_stock_action")]
		public static extern ContextMenuAction GetStockAction(IntPtr item);

		[DllImport("WebKit", EntryPoint = "webkit_context_menu_item_get_submenu")]
		public static extern IntPtr GetSubmenu(IntPtr item);

		[DllImport("WebKit", EntryPoint = "webkit_context_menu_item_get_title")]
		[Version("2.52")]
		public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetTitle(IntPtr item);

		[DllImport("WebKit", EntryPoint = "webkit_context_menu_item_is_separator")]
		public static extern bool IsSeparator(IntPtr item);

		[DllImport("WebKit", EntryPoint = "webkit_context_menu_item_set_submenu")]
		public static extern void SetSubmenu(IntPtr item, IntPtr submenu);

		[DllImport("WebKit", EntryPoint = "webkit_context_menu_item_new_from_gaction")]
		[Version("2.18")]
		public static extern IntPtr NewFromGaction(IntPtr action, GLib.Internal.NonNullableUtf8StringHandle label, GLib.Internal.VariantHandle target);

		[DllImport("WebKit", EntryPoint = "webkit_context_menu_item_new_from_stock_action")]
		public static extern IntPtr NewFromStockAction(ContextMenuAction action);

		[DllImport("WebKit", EntryPoint = "webkit_context_menu_item_new_from_stock_action_with_label")]
		public static extern IntPtr NewFromStockActionWithLabel(ContextMenuAction action, GLib.Internal.NonNullableUtf8StringHandle label);

		[DllImport("WebKit", EntryPoint = "webkit_context_menu_item_new_separator")]
		public static extern IntPtr NewSeparator();

		[DllImport("WebKit", EntryPoint = "webkit_context_menu_item_new_with_submenu")]
		public static extern IntPtr NewWithSubmenu(GLib.Internal.NonNullableUtf8StringHandle label, IntPtr submenu);
	}
}
