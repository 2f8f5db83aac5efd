/*
 * Wraps a native WebKit context menu as an ordered list of ContextMenuItem objects that managed
 * code can build, inspect and edit. Menus come from New, NewWithItems or NewWithProperties, and
 * each is routed through CreateInstance, which registers the wrapper with AddToggleRef and then
 * releases the fresh native reference. Item lookups return wrappers made with ownsHandle false,
 * and the list and variant getters return copies. Mutators pass both native handles straight to
 * the Internal calls. ContextMenuClass holds a class-struct handle and compares by it.
 */
using System.Runtime.Versioning;

namespace WebKit;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
[GObject.Handle<Internal.ContextMenuHandle>]
public sealed class ContextMenu : GObject.Object, GObject.GTypeProvider, GObject.InstanceFactory
{
    protected internal ContextMenu(Internal.ContextMenuHandle handle) : base(handle)
    {
    }

    [System.Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
    public ContextMenu(params GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments))
    {
    }

    [System.Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
    protected ContextMenu(GObject.CreationData data) : base(data)
    {
    }

    public static ContextMenu NewWithProperties(GObject.ConstructArgument[] constructArguments)
    {
        return CreateInstance(GObject.Internal.Object.NewWithProperties(GetGType(), constructArguments));
    }

    public static ContextMenu NewFromPointer(nint ptr, bool ownsHandle)
    {
        return (ContextMenu) GObject.Internal.InstanceWrapper.WrapHandle<ContextMenu>(ptr, ownsHandle);
    }

    public static ContextMenu New()
    {
        // New and NewWithItems both hand their fresh pointer to CreateInstance, so they share its
        // reference handling.
        return CreateInstance(Internal.ContextMenu.New());
    }

    public static ContextMenu NewWithItems(GLib.List items)
    {
        // items is read through its Handle, so a null list throws NullReferenceException here
        // before any native call is made.
        return CreateInstance(Internal.ContextMenu.NewWithItems(items.Handle));
    }

    private static ContextMenu CreateInstance(nint ptr)
    {
        // AddToggleRef comes before Unref, so the native menu stays alive through the hand-over.
        var instance = new ContextMenu(new Internal.ContextMenuHandle(ptr));
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        GObject.Internal.Object.Unref(ptr);
        return instance;
    }

    private static GObject.CreationData CreateLegacy(GObject.ConstructArgument[] arguments)
    {
        // This is called inside the this(...) constructor chain, before the wrapper exists, so the
        // steps that need the wrapper are placed in Setup.
        var handle = new Internal.ContextMenuHandle(GObject.Internal.Object.NewWithProperties(GetGType(), arguments));
        return new GObject.CreationData
        {
            Handle = handle,
            Setup = obj =>
            {
                GObject.Internal.InstanceCache.AddToggleRef(obj);
                GObject.Internal.Object.Unref(obj.Handle.DangerousGetHandle());
            }
        };
    }

    public static GObject.Type GetGType()
    {
        return (GObject.Type) Internal.ContextMenu.GetGType();
    }

    static object GObject.InstanceFactory.Create(nint ptr, bool ownsHandle)
    {
        // There is no Unref on this path, unlike CreateInstance.
        var instance = new ContextMenu(new Internal.ContextMenuHandle(ptr));
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        return instance;
    }

    public void Append(ContextMenuItem item)
    {
        Internal.ContextMenu.Append(Handle.DangerousGetHandle(), item.Handle.DangerousGetHandle());
    }

    public ContextMenuItem First()
    {
        // ownsHandle is passed as false, so the wrapper does not take over a reference for the
        // item pointer; Last and GetItemAtPosition wrap the same way.
        return (ContextMenuItem) GObject.Internal.InstanceWrapper.WrapHandle<ContextMenuItem>(Internal.ContextMenu.First(Handle.DangerousGetHandle()), false);
    }

    [Version("2.40")]
    public Gdk.Event GetEvent()
    {
        // The event pointer is wrapped in a new Gdk.Event on every call, so two calls return two
        // distinct managed objects.
        return new Gdk.Event(Internal.ContextMenu.GetEvent(Handle.DangerousGetHandle()));
    }

    public ContextMenuItem GetItemAtPosition(uint position)
    {
        return (ContextMenuItem) GObject.Internal.InstanceWrapper.WrapHandle<ContextMenuItem>(Internal.ContextMenu.GetItemAtPosition(Handle.DangerousGetHandle(), position), false);
    }

    public GLib.List GetItems()
    {
        // Copy() is applied to the returned list handle before wrapping, so the caller's GLib.List
        // does not share that handle with the menu.
        return new GLib.List(Internal.ContextMenu.GetItems(Handle.DangerousGetHandle()).Copy());
    }

    public uint GetNItems()
    {
        return Internal.ContextMenu.GetNItems(Handle.DangerousGetHandle());
    }

    [Version("2.52")]
    public bool GetPosition(out int x, out int y)
    {
        return Internal.ContextMenu.GetPosition(Handle.DangerousGetHandle(), out x, out y);
    }

    [Version("2.8")]
    public GLib.Variant GetUserData()
    {
        // OwnedCopy makes a handle that the returned Variant owns, rather than wrapping the menu's
        // own handle directly.
        return new GLib.Variant(Internal.ContextMenu.GetUserData(Handle.DangerousGetHandle()).OwnedCopy());
    }

    public void Insert(ContextMenuItem item, int position)
    {
        // Insert and MoveItem take a signed position, while GetItemAtPosition takes an unsigned
        // one.
        Internal.ContextMenu.Insert(Handle.DangerousGetHandle(), item.Handle.DangerousGetHandle(), position);
    }

    public ContextMenuItem Last()
    {
        return (ContextMenuItem) GObject.Internal.InstanceWrapper.WrapHandle<ContextMenuItem>(Internal.ContextMenu.Last(Handle.DangerousGetHandle()), false);
    }

    public void MoveItem(ContextMenuItem item, int position)
    {
        Internal.ContextMenu.MoveItem(Handle.DangerousGetHandle(), item.Handle.DangerousGetHandle(), position);
    }

    public void Prepend(ContextMenuItem item)
    {
        Internal.ContextMenu.Prepend(Handle.DangerousGetHandle(), item.Handle.DangerousGetHandle());
    }

    public void Remove(ContextMenuItem item)
    {
        Internal.ContextMenu.Remove(Handle.DangerousGetHandle(), item.Handle.DangerousGetHandle());
    }

    public void RemoveAll()
    {
        Internal.ContextMenu.RemoveAll(Handle.DangerousGetHandle());
    }

    [Version("2.8")]
    public void SetUserData(GLib.Variant userData)
    {
        // userData is read through its Handle, so passing null throws NullReferenceException
        // before the native call.
        Internal.ContextMenu.SetUserData(Handle.DangerousGetHandle(), userData.Handle);
    }
}

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class ContextMenuClass
{
    public Internal.ContextMenuClassOwnedHandle Handle { get; }

    public ContextMenuClass(Internal.ContextMenuClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public ContextMenuClass() : this(Internal.ContextMenuClassOwnedHandle.Create())
    {
    }

    public bool Equals(ContextMenuClass other)
    {
        if (other is null)
            return false;

        if (ReferenceEquals(this, other))
            return true;

        // Equality and hashing both follow Handle, which keeps Equals and GetHashCode consistent.
        return Handle.Equals(other.Handle);
    }

    public override bool Equals(object obj)
    {
        return ReferenceEquals(this, obj) || obj is ContextMenuClass other && Equals(other);
    }

    public override int GetHashCode()
    {
        return Handle.GetHashCode();
    }
}
