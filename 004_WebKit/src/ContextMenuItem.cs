/*
 * Wraps a native WebKit context menu item, which can be built from a stock action, from a
 * Gio.Action with an optional target, or from a label plus a submenu, or made as a separator. The
 * type derives from GObject.InitiallyUnowned, so fresh native items start with a floating
 * reference. For that reason CreateInstance and the legacy Setup first register the wrapper with
 * AddToggleRef, then call RefSink, then Unref. Getters wrap the item's action, target, submenu and
 * title for managed use. ContextMenuItemClass holds a class-struct handle and compares by it.
 */
using System.Runtime.Versioning;

namespace WebKit;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
[GObject.Handle<Internal.ContextMenuItemHandle>]
public sealed class ContextMenuItem : GObject.InitiallyUnowned, GObject.GTypeProvider, GObject.InstanceFactory
{
    protected internal ContextMenuItem(Internal.ContextMenuItemHandle handle) : base(handle)
    {
    }

    [System.Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
    public ContextMenuItem(params GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments))
    {
    }

    [System.Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
    protected ContextMenuItem(GObject.CreationData data) : base(data)
    {
    }

    public static ContextMenuItem NewWithProperties(GObject.ConstructArgument[] constructArguments)
    {
        return CreateInstance(GObject.Internal.Object.NewWithProperties(GetGType(), constructArguments));
    }

    public static ContextMenuItem NewFromPointer(nint ptr, bool ownsHandle)
    {
        return (ContextMenuItem) GObject.Internal.InstanceWrapper.WrapHandle<ContextMenuItem>(ptr, ownsHandle);
    }

    [Version("2.18")]
    public static ContextMenuItem NewFromGaction(Gio.Action action, string label, GLib.Variant target)
    {
        // The label is converted into an owned UTF-8 handle, which the using declaration releases
        // when the method returns, after the native call has read it.
        using var labelHandle = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(label);
        var actionPtr = ((GObject.Object) action).Handle.DangerousGetHandle();
        // A null target is allowed: target?.Handle yields null, and
        // VariantUnownedHandle.NullHandle is passed instead, so the native call receives an empty
        // variant handle rather than a managed null.
        GLib.Internal.VariantHandle targetHandle = target?.Handle;
        if (targetHandle is null)
            targetHandle = GLib.Internal.VariantUnownedHandle.NullHandle;

        return CreateInstance(Internal.ContextMenuItem.NewFromGaction(actionPtr, labelHandle, targetHandle));
    }

    public static ContextMenuItem NewFromStockAction(ContextMenuAction action)
    {
        return CreateInstance(Internal.ContextMenuItem.NewFromStockAction(action));
    }

    public static ContextMenuItem NewFromStockActionWithLabel(ContextMenuAction action, string label)
    {
        // Label handling is the same as in NewFromGaction, and NewWithSubmenu below uses it too.
        using var labelHandle = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(label);
        return CreateInstance(Internal.ContextMenuItem.NewFromStockActionWithLabel(action, labelHandle));
    }

    public static ContextMenuItem NewSeparator()
    {
        return CreateInstance(Internal.ContextMenuItem.NewSeparator());
    }

    public static ContextMenuItem NewWithSubmenu(string label, ContextMenu submenu)
    {
        using var labelHandle = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(label);
        // submenu is dereferenced for its handle, so, unlike in SetSubmenu, a null submenu throws
        // here.
        return CreateInstance(Internal.ContextMenuItem.NewWithSubmenu(labelHandle, submenu.Handle.DangerousGetHandle()));
    }

    private static ContextMenuItem CreateInstance(nint ptr)
    {
        // The item is registered with AddToggleRef first. RefSink then turns the fresh item's
        // floating reference into a normal one, and Unref drops that reference. Both calls follow
        // registration, so the cache already holds the item when they run.
        var instance = new ContextMenuItem(new Internal.ContextMenuItemHandle(ptr));
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        GObject.Internal.Object.RefSink(ptr);
        GObject.Internal.Object.Unref(ptr);
        return instance;
    }

    private static GObject.CreationData CreateLegacy(GObject.ConstructArgument[] arguments)
    {
        // This runs during constructor chaining, before the wrapper exists, so AddToggleRef,
        // RefSink and Unref are deferred to Setup in the same order as in CreateInstance.
        var handle = new Internal.ContextMenuItemHandle(GObject.Internal.Object.NewWithProperties(GetGType(), arguments));
        return new GObject.CreationData
        {
            Handle = handle,
            Setup = obj =>
            {
                GObject.Internal.InstanceCache.AddToggleRef(obj);
                var ptr = obj.Handle.DangerousGetHandle();
                GObject.Internal.Object.RefSink(ptr);
                GObject.Internal.Object.Unref(ptr);
            }
        };
    }

    public static GObject.Type GetGType()
    {
        return (GObject.Type) Internal.ContextMenuItem.GetGType();
    }

    static object GObject.InstanceFactory.Create(nint ptr, bool ownsHandle)
    {
        // There is no RefSink or Unref here, unlike CreateInstance, so the incoming pointer's
        // references are left as they were.
        var instance = new ContextMenuItem(new Internal.ContextMenuItemHandle(ptr));
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        return instance;
    }

    [Version("2.18")]
    public Gio.Action GetGaction()
    {
        // The action pointer is wrapped as Gio.ActionHelper with ownsHandle false and returned as
        // Gio.Action.
        return (Gio.Action) GObject.Internal.InstanceWrapper.WrapHandle<Gio.ActionHelper>(Internal.ContextMenuItem.GetGaction(Handle.DangerousGetHandle()), false);
    }

    [Version("2.52")]
    public GLib.Variant GetGactionTarget()
    {
        var targetHandle = Internal.ContextMenuItem.GetGactionTarget(Handle.DangerousGetHandle());
        // An invalid handle means there is no target, and the method returns null. Otherwise
        // OwnedCopy gives the returned Variant a handle of its own.
        if (!targetHandle.IsInvalid)
            return new GLib.Variant(targetHandle.OwnedCopy());

        return null;
    }

    public ContextMenuAction GetStockAction()
    {
        return Internal.ContextMenuItem.GetStockAction(Handle.DangerousGetHandle());
    }

    public ContextMenu GetSubmenu()
    {
        // The submenu is wrapped with ownsHandle false, like the item lookups in ContextMenu.
        return (ContextMenu) GObject.Internal.InstanceWrapper.WrapHandle<ContextMenu>(Internal.ContextMenuItem.GetSubmenu(Handle.DangerousGetHandle()), false);
    }

    [Version("2.52")]
    public string GetTitle()
    {
        return Internal.ContextMenuItem.GetTitle(Handle.DangerousGetHandle()).ConvertToString();
    }

    public bool IsSeparator()
    {
        return Internal.ContextMenuItem.IsSeparator(Handle.DangerousGetHandle());
    }

    public void SetSubmenu(ContextMenu submenu)
    {
        // A null submenu is passed as a zero pointer instead of being dereferenced.
        Internal.ContextMenuItem.SetSubmenu(Handle.DangerousGetHandle(), submenu is not null ? submenu.Handle.DangerousGetHandle() : System.IntPtr.Zero);
    }
}

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class ContextMenuItemClass
{
    public Internal.ContextMenuItemClassOwnedHandle Handle { get; }

    public ContextMenuItemClass(Internal.ContextMenuItemClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public ContextMenuItemClass() : this(Internal.ContextMenuItemClassOwnedHandle.Create())
    {
    }

    public bool Equals(ContextMenuItemClass other)
    {
        if (other is null)
            return false;

        if (ReferenceEquals(this, other))
            return true;

        // Equality and hashing follow Handle only.
        return Handle.Equals(other.Handle);
    }

    public override bool Equals(object obj)
    {
        return ReferenceEquals(this, obj) || obj is ContextMenuItemClass other && Equals(other);
    }

    public override int GetHashCode()
    {
        return Handle.GetHashCode();
    }
}
