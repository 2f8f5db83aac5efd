/*
 * Binds the native context menu functions: creating a menu empty or from a GLib list of items,
 * adding, inserting, moving and removing items, looking them up first, last, by position or as a
 * list, and getting or setting variant user data. Menus and items pass as raw pointers, while
 * lists and variants go through GLib handle types. Lookups return bare item pointers that the
 * caller wraps.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace WebKit.Internal;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public partial class ContextMenu
{
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_context_menu_get_type")]
    public static extern nuint GetGType();

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_context_menu_append")]
    public static extern void Append(IntPtr menu, IntPtr item);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_context_menu_first")]
    public static extern IntPtr First(IntPtr menu);

    [Version("2.40")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_context_menu_get_event")]
    public static extern IntPtr GetEvent(IntPtr menu);

    /// <summary>
    /// position is unsigned here, whereas Insert and MoveItem take a signed int.
    /// </summary>
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_context_menu_get_item_at_position")]
    public static extern IntPtr GetItemAtPosition(IntPtr menu, uint position);

    /// <summary>
    /// The list comes back as an unowned handle, so disposing it leaves the native list alone.
    /// </summary>
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_context_menu_get_items")]
    public static extern GLib.Internal.ListUnownedHandle GetItems(IntPtr menu);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_context_menu_get_n_items")]
    public static extern uint GetNItems(IntPtr menu);

    /// <summary>
    /// Also wrapped as an unowned handle, like the list from GetItems.
    /// </summary>
    [Version("2.8")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_context_menu_get_user_data")]
    public static extern GLib.Internal.VariantUnownedHandle GetUserData(IntPtr menu);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_context_menu_insert")]
    public static extern void Insert(IntPtr menu, IntPtr item, int position);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_context_menu_last")]
    public static extern IntPtr Last(IntPtr menu);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_context_menu_move_item")]
    public static extern void MoveItem(IntPtr menu, IntPtr item, int position);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_context_menu_prepend")]
    public static extern void Prepend(IntPtr menu, IntPtr item);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_context_menu_remove")]
    public static extern void Remove(IntPtr menu, IntPtr item);

    [DllImport(ImportResolver.Library, EntryPoint = "webkit_context_menu_remove_all")]
    public static extern void RemoveAll(IntPtr menu);

    [Version("2.8")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_context_menu_set_user_data")]
    public static extern void SetUserData(IntPtr menu, GLib.Internal.VariantHandle user_data);

    /// <summary>
    /// Returns the new menu as a raw pointer; the caller wraps it and manages its reference.
    /// </summary>
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_context_menu_new")]
    public static extern IntPtr New();

    /// <summary>
    /// Takes the items as a GLib list handle, unlike the per-item calls that use raw pointers.
    /// </summary>
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_context_menu_new_with_items")]
    public static extern IntPtr NewWithItems(GLib.Internal.ListHandle items);

    /// <summary>
    /// From WebKit 2.52; older libraries lack the symbol, so only a call fails.
    /// </summary>
    [Version("2.52")]
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_context_menu_get_position")]
    public static extern bool GetPosition(IntPtr menu, out int x, out int y);
}
