/*
 * Publishes the tray icon as a StatusNotifierItem and its menu as a dbusmenu object on the session
 * bus, writing every reply and signal body by hand with Tmds.DBus.Protocol. StartAsync serves the
 * two object paths, takes a per-process bus name, watches NameOwnerChanged for the watcher and
 * registers with it. Show and SetMenu swap the shared presence and menu under one lock and emit
 * signals so hosts read them again. OnItem and OnMenu take snapshots under the same lock to answer
 * calls, and they raise the public events on bus threads. DisposeAsync undoes what StartAsync set
 * up.
 */
using System.Text;
using BrareRio.Linux.Engine;
using Tmds.DBus.Protocol;

namespace BrareRio.Linux.Tray;

/// <summary>
/// The tray icon as a StatusNotifierItem on the session bus, with its menu served over
/// com.canonical.dbusmenu. It registers with the StatusNotifierWatcher, and again each time a
/// watcher appears.
/// </summary>
public sealed class StatusNotifier : IAsyncDisposable
{
    private const string ItemPath = "/StatusNotifierItem";
    private const string MenuPath = "/MenuBar";
    private const string Item = "org.kde.StatusNotifierItem";
    private const string Menu = "com.canonical.dbusmenu";
    private const string Watcher = "org.kde.StatusNotifierWatcher";
    private const string Properties = "org.freedesktop.DBus.Properties";

    private static readonly string[] ItemProperties =
        ["Category", "Id", "Title", "Status", "WindowId", "IconName", "IconPixmap", "ToolTip", "ItemIsMenu", "Menu"];

    private static readonly string[] MenuProperties = ["Version", "TextDirection", "Status", "IconThemePath"];

    private readonly DBusConnection _bus;
    private readonly IReadOnlyDictionary<string, IReadOnlyList<IconPixmap>> _icons;
    /// <summary>
    /// The process id keeps two running instances from asking for the same bus name.
    /// </summary>
    private readonly string _name = $"org.kde.StatusNotifierItem-{Environment.ProcessId}-1";
    private readonly Lock _gate = new();
    private TrayPresence _presence = TrayPresence.Starting;
    private IReadOnlyList<TrayMenuItem> _items = [];
    /// <summary>
    /// Each real menu change raises this by one; GetLayout and LayoutUpdated both carry it, so a
    /// host can tell whether its layout is stale.
    /// </summary>
    private uint _revision = 1;
    private IDisposable? _watch;
    /// <summary>
    /// Volatile because bus callbacks write it while Registered may be read from any thread.
    /// </summary>
    private volatile bool _registered;

    public StatusNotifier(DBusConnection bus, IReadOnlyDictionary<string, IReadOnlyList<IconPixmap>> icons)
    {
        _bus = bus;
        _icons = icons;
    }

    /// <summary>Raised from a bus thread when the icon is activated (a left click, mostly).</summary>
    public event EventHandler? Activated;

    /// <summary>Raised from a bus thread with the command of the menu item clicked.</summary>
    public event EventHandler<TrayCommand>? Command;

    /// <summary>Raised from a bus thread when the menu is about to open, or a new watcher shows the item.</summary>
    public event EventHandler? Opening;

    /// <summary>Whether a StatusNotifierWatcher took the item.</summary>
    public bool Registered => _registered;

    /// <summary>Takes the item's name, serves its objects and registers with the watcher when there is one.</summary>
    public async Task StartAsync()
    {
        // Handlers go in before the name is taken, so a host that calls as soon as the name
        // appears finds both objects served.
        _bus.AddMethodHandlers([new Handler(ItemPath, OnItem), new Handler(MenuPath, OnMenu)]);
        await _bus.RequestNameAsync(_name, RequestNameOptions.None).ConfigureAwait(false);
        // The watch starts before the first registration, so a watcher that starts in between
        // still brings a registration.
        _watch = await _bus.WatchSignalAsync("org.freedesktop.DBus", "/org/freedesktop/DBus", "org.freedesktop.DBus",
                "NameOwnerChanged",
                static (message, _) =>
                {
                    var reader = message.GetBodyReader();
                    return (Name: reader.ReadString(), Old: reader.ReadString(), New: reader.ReadString());
                },
                change =>
                {
                    // The signal body is (name, old owner, new owner). An empty new owner means
                    // the watcher left. Any other owner gets a fresh registration that is not
                    // awaited, since RegisterAsync catches its own bus failures.
                    if (change.HasValue && change.Value.Name == Watcher)
                    {
                        if (change.Value.New.Length == 0) _registered = false;
                        else _ = RegisterAsync();
                    }
                },
                ObserverFlags.None, false)
            .ConfigureAwait(false);
        // A failure here only clears the flag and writes to the journal; the watch above registers
        // later.
        await RegisterAsync().ConfigureAwait(false);
    }

    /// <summary>The menu's items; the hosts are told when they change.</summary>
    public void SetMenu(IReadOnlyList<TrayMenuItem> items)
    {
        ArgumentNullException.ThrowIfNull(items);
        uint revision;
        lock (_gate)
        {
            // The lists are compared item by item; an unchanged menu returns without raising the
            // revision or sending a signal.
            if (_items.SequenceEqual(items)) return;
            _items = items;
            // The revision is taken inside the lock, so the signal carries the number that matches
            // the stored items.
            revision = ++_revision;
        }

        // The signal sends the revision and parent 0, telling hosts that the whole tree under the
        // root changed. It is sent outside the lock.
        Signal(MenuPath, Menu, "LayoutUpdated", "ui", (ref MessageWriter writer) =>
        {
            writer.WriteUInt32(revision);
            writer.WriteInt32(0);
        });
    }

    /// <summary>What the icon shows; the hosts are told when it changes.</summary>
    public void Show(TrayPresence presence)
    {
        ArgumentNullException.ThrowIfNull(presence);
        TrayPresence before;
        lock (_gate)
        {
            // The old presence is kept so that only the derived properties that differ are
            // signalled.
            before = _presence;
            if (before == presence) return;
            _presence = presence;
        }

        // Each signal fires only when its own value changed. For example, moving to the "error"
        // icon sends NewIcon and also NewStatus with "NeedsAttention", while a change to the
        // tooltip alone sends only NewToolTip.
        if (before.Icon != presence.Icon) Signal(ItemPath, Item, "NewIcon");
        if (Status(before) != Status(presence)) Signal(ItemPath, Item, "NewStatus", "s", (ref MessageWriter writer) => writer.WriteString(Status(presence)));
        if (Title(before) != Title(presence)) Signal(ItemPath, Item, "NewTitle");
        if (before.Tooltip != presence.Tooltip) Signal(ItemPath, Item, "NewToolTip");
    }

    public async ValueTask DisposeAsync()
    {
        // Order matters: clearing the flag and dropping the watch first keeps a watcher that
        // appears during teardown from triggering a new registration. After that the objects are
        // removed and the name is released.
        _registered = false;
        _watch?.Dispose();
        _watch = null;
        _bus.RemoveMethodHandlers([ItemPath, MenuPath]);
        try
        {
            await _bus.ReleaseNameAsync(_name).ConfigureAwait(false);
        }
        catch (Exception exception) when (exception is DBusExceptionBase or InvalidOperationException or ObjectDisposedException)
        {
            // Release failures are only journaled, so disposing never throws for them.
            Journal.Note("tray", exception.GetType().Name);
        }
    }

    private async Task RegisterAsync()
    {
        try
        {
            MessageBuffer call;
            using (var writer = _bus.GetMessageWriter())
            {
                // The watcher's well-known name is also its interface name; the item registers by
                // its own bus name.
                writer.WriteMethodCallHeader(Watcher, "/StatusNotifierWatcher", Watcher, "RegisterStatusNotifierItem", "s");
                writer.WriteString(_name);
                call = writer.CreateMessage();
            }

            await _bus.CallMethodAsync(call).ConfigureAwait(false);
            _registered = true;
            // Opening follows each successful registration, so listeners can refresh what the new
            // host is about to read.
            Opening?.Invoke(this, EventArgs.Empty);
        }
        catch (Exception exception) when (exception is DBusExceptionBase or InvalidOperationException)
        {
            // No watcher yet: the item waits for one to appear.
            _registered = false;
            Journal.Note("tray", exception is DBusErrorReplyException reply ? reply.ErrorName : exception.GetType().Name);
        }
    }

    /// <summary>
    /// Only the "error" icon asks for attention; every other icon reads as Active.
    /// </summary>
    private static string Status(TrayPresence presence) => presence.Icon == "error" ? "NeedsAttention" : "Active";

    /// <summary>
    /// An empty title shows the product name alone; a title "Paused" gives "Product - Paused" with
    /// the product's name.
    /// </summary>
    private static string Title(TrayPresence presence) =>
        presence.Title.Length == 0 ? TrayPresence.Product : $"{TrayPresence.Product} - {presence.Title}";

    // --- org.kde.StatusNotifierItem ------------------------------------------

    private void OnItem(MethodContext context)
    {
        var request = context.Request;
        var reader = request.GetBodyReader();
        // Dispatch runs on the pair of interface and member, so a Properties call and an item call
        // cannot be confused.
        switch (request.InterfaceAsString, request.MemberAsString)
        {
            case (Item, "Activate" or "SecondaryActivate"):
                Activated?.Invoke(this, EventArgs.Empty);
                // Both activations raise the same event; the x and y arguments are left unread.
                Reply(context, null, null);
                break;
            // These are accepted and answered but do nothing; hosts open the menu from the Menu
            // property.
            case (Item, "ContextMenu" or "Scroll"):
                Reply(context, null, null);
                break;
            // The guard reads the interface name, then the property name. A foreign interface or
            // an unserved name fails the guard and falls through to UnknownMethod.
            case (Properties, "Get") when reader.ReadString() == Item && reader.ReadString() is var name && ItemProperties.Contains(name):
                Reply(context, "v", (ref MessageWriter writer) => WriteItemProperty(ref writer, name));
                break;
            case (Properties, "GetAll"):
            {
                // GetAll for any other interface answers an empty dictionary rather than an error.
                var served = reader.ReadString() == Item ? ItemProperties : [];
                Reply(context, "a{sv}", (ref MessageWriter writer) => WriteAll(ref writer, served, WriteItemProperty));
                break;
            }
            default:
                context.ReplyError("org.freedesktop.DBus.Error.UnknownMethod", "not served here");
                break;
        }
    }

    private void WriteItemProperty(ref MessageWriter writer, string name)
    {
        TrayPresence presence;
        // A snapshot taken under the lock, so one property reply sees a single presence.
        lock (_gate) presence = _presence;
        switch (name)
        {
            case "Category": writer.WriteVariantString("ApplicationStatus"); break;
            case "Id": writer.WriteVariantString("miritia-drive"); break;
            case "Title": writer.WriteVariantString(Title(presence)); break;
            case "Status": writer.WriteVariantString(Status(presence)); break;
            case "WindowId": writer.WriteVariantInt32(0); break;
            // An empty icon name leaves hosts to draw from IconPixmap.
            case "IconName": writer.WriteVariantString(string.Empty); break;
            case "IconPixmap":
                // The variant's signature is written by hand, then the array of (width, height,
                // ARGB bytes).
                writer.WriteSignature("a(iiay)");
                WritePixmaps(ref writer, presence.Icon);
                break;
            case "ToolTip":
                // Icon name, icon, title and text: the whole tooltip goes in the title.
                writer.WriteSignature("(sa(iiay)ss)");
                // The structure is the variant's value; its four fields follow the signature
                // written above.
                writer.WriteStructureStart();
                writer.WriteString(string.Empty);
                WritePixmaps(ref writer, presence.Icon);
                writer.WriteString(presence.Tooltip);
                writer.WriteString(string.Empty);
                break;
            case "ItemIsMenu": writer.WriteVariantBool(false); break;
            case "Menu": writer.WriteVariantObjectPath(MenuPath); break;
        }
    }

    private void WritePixmaps(ref MessageWriter writer, string icon)
    {
        var array = writer.WriteArrayStart(DBusType.Struct);
        // An icon name with no pixmaps writes an empty array.
        foreach (var pixmap in _icons.TryGetValue(icon, out var shapes) ? shapes : [])
        {
            writer.WriteStructureStart();
            writer.WriteInt32(pixmap.Width);
            writer.WriteInt32(pixmap.Height);
            writer.WriteArray(pixmap.Argb);
        }

        writer.WriteArrayEnd(array);
    }

    // --- com.canonical.dbusmenu ----------------------------------------------

    private void OnMenu(MethodContext context)
    {
        var request = context.Request;
        var reader = request.GetBodyReader();
        IReadOnlyList<TrayMenuItem> items;
        uint revision;
        // The items and the revision are read together, so a layout reply never pairs one menu
        // with another menu's revision.
        lock (_gate)
        {
            items = _items;
            revision = _revision;
        }

        switch (request.InterfaceAsString, request.MemberAsString)
        {
            case (Menu, "GetLayout"):
            {
                // Only the parent id is read; the depth and property filter that follow are
                // ignored. Parent 0 gives the root with every item, and any other id gives one
                // entry without children.
                var parent = reader.ReadInt32();
                Reply(context, "u(ia{sv}av)", (ref MessageWriter writer) =>
                {
                    writer.WriteUInt32(revision);
                    if (parent == 0) WriteRoot(ref writer, items);
                    else WriteEntry(ref writer, parent, items.FirstOrDefault(item => item.Id == parent));
                });
                break;
            }
            case (Menu, "GetGroupProperties"):
            {
                // Each requested id gets either a label or the separator type; an unknown id is
                // answered as a separator.
                var ids = reader.ReadArrayOfInt32();
                Reply(context, "a(ia{sv})", (ref MessageWriter writer) =>
                {
                    var array = writer.WriteArrayStart(DBusType.Struct);
                    foreach (var id in ids)
                    {
                        writer.WriteStructureStart();
                        writer.WriteInt32(id);
                        WriteEntryProperties(ref writer, items.FirstOrDefault(item => item.Id == id));
                    }

                    writer.WriteArrayEnd(array);
                });
                break;
            }
            case (Menu, "GetProperty"):
            {
                var id = reader.ReadInt32();
                var item = items.FirstOrDefault(candidate => candidate.Id == id);
                var name = reader.ReadString();
                // Only a command item's label is served; separators, unknown ids and other
                // property names get UnknownProperty.
                if (item is null or { Command: null } || name != "label")
                {
                    context.ReplyError("com.canonical.dbusmenu.Error.UnknownProperty", "no such property");
                    break;
                }

                Reply(context, "v", (ref MessageWriter writer) => writer.WriteVariantString(TrayMenu.Label(item.Label)));
                break;
            }
            case (Menu, "Event"):
            {
                var id = reader.ReadInt32();
                // Only "clicked" acts; the event data and timestamp are left unread.
                if (reader.ReadString() == "clicked") Clicked(items, id);
                Reply(context, null, null);
                break;
            }
            case (Menu, "EventGroup"):
            {
                // Each entry is (id, event, variant, timestamp). Every field is read so the reader
                // stays aligned for the next struct.
                var end = reader.ReadArrayStart(DBusType.Struct);
                var clicks = new List<int>();
                while (reader.HasNext(end))
                {
                    reader.AlignStruct();
                    var id = reader.ReadInt32();
                    if (reader.ReadString() == "clicked") clicks.Add(id);
                    reader.ReadVariantValue();
                    reader.ReadUInt32();
                }

                // Clicks are raised only after the whole body has been read. The empty id list in
                // the reply reports no errors.
                foreach (var id in clicks) Clicked(items, id);
                Reply(context, "ai", (ref MessageWriter writer) => writer.WriteArray(Array.Empty<int>()));
                break;
            }
            case (Menu, "AboutToShow"):
                // Only opening the root raises Opening. The false reply tells the host that no
                // layout update is needed.
                if (reader.ReadInt32() == 0) Opening?.Invoke(this, EventArgs.Empty);
                Reply(context, "b", (ref MessageWriter writer) => writer.WriteBool(false));
                break;
            case (Menu, "AboutToShowGroup"):
                if (reader.ReadArrayOfInt32().Contains(0)) Opening?.Invoke(this, EventArgs.Empty);
                // The two empty arrays report no ids to update and no ids in error.
                Reply(context, "aiai", (ref MessageWriter writer) =>
                {
                    writer.WriteArray(Array.Empty<int>());
                    writer.WriteArray(Array.Empty<int>());
                });
                break;
            case (Properties, "Get") when reader.ReadString() == Menu && reader.ReadString() is var name && MenuProperties.Contains(name):
                Reply(context, "v", (ref MessageWriter writer) => WriteMenuProperty(ref writer, name));
                break;
            case (Properties, "GetAll"):
            {
                var served = reader.ReadString() == Menu ? MenuProperties : [];
                Reply(context, "a{sv}", (ref MessageWriter writer) => WriteAll(ref writer, served, WriteMenuProperty));
                break;
            }
            default:
                context.ReplyError("org.freedesktop.DBus.Error.UnknownMethod", "not served here");
                break;
        }
    }

    /// <summary>A click on an item raises its command; a separator or a stale id raises nothing.</summary>
    private void Clicked(IReadOnlyList<TrayMenuItem> items, int id)
    {
        // Separators have no command, and an id missing from the snapshot matches nothing, so both
        // raise nothing.
        if (items.FirstOrDefault(item => item.Id == id)?.Command is { } command) Command?.Invoke(this, command);
    }

    private static void WriteMenuProperty(ref MessageWriter writer, string name)
    {
        switch (name)
        {
            case "Version": writer.WriteVariantUInt32(3); break;
            case "TextDirection": writer.WriteVariantString("ltr"); break;
            case "Status": writer.WriteVariantString("normal"); break;
            case "IconThemePath":
                writer.WriteSignature("as");
                writer.WriteArray(Array.Empty<string>());
                break;
        }
    }

    /// <summary>The root, id 0, holding every item as a child.</summary>
    private static void WriteRoot(ref MessageWriter writer, IReadOnlyList<TrayMenuItem> items)
    {
        writer.WriteStructureStart();
        // The root is id 0, and "children-display" of "submenu" tells the host to show its
        // children.
        writer.WriteInt32(0);
        var properties = writer.WriteDictionaryStart();
        writer.WriteDictionaryEntryStart();
        writer.WriteString("children-display");
        writer.WriteVariantString("submenu");
        writer.WriteDictionaryEnd(properties);
        var children = writer.WriteArrayStart(DBusType.Variant);
        // Separators all carry id 0 in the menu; on the bus each needs its own, so they take ids
        // past any command's.
        var separator = 1000;
        foreach (var item in items)
        {
            writer.WriteSignature("(ia{sv}av)");
            // For items [command id 1, separator, command id 3, separator], the ids sent are 1,
            // 1000, 3 and 1001. Later lookups by these ids find no item and are answered as
            // separators.
            WriteEntry(ref writer, item.Command is null ? separator++ : item.Id, item);
        }

        writer.WriteArrayEnd(children);
    }

    private static void WriteEntry(ref MessageWriter writer, int id, TrayMenuItem? item)
    {
        writer.WriteStructureStart();
        writer.WriteInt32(id);
        WriteEntryProperties(ref writer, item);
        // Entries have no children, so each gets an empty array of variants.
        writer.WriteArrayEnd(writer.WriteArrayStart(DBusType.Variant));
    }

    private static void WriteEntryProperties(ref MessageWriter writer, TrayMenuItem? item)
    {
        var properties = writer.WriteDictionaryStart();
        writer.WriteDictionaryEntryStart();
        // A missing item is written as a separator, so stale or generated ids still render.
        if (item is null or { Command: null })
        {
            writer.WriteString("type");
            writer.WriteVariantString("separator");
        }
        else
        {
            writer.WriteString("label");
            writer.WriteVariantString(TrayMenu.Label(item.Label));
        }

        writer.WriteDictionaryEnd(properties);
    }

    // --- the bus -----------------------------------------------------------------

    private static void WriteAll(ref MessageWriter writer, IEnumerable<string> names, PropertyWriting write)
    {
        var all = writer.WriteDictionaryStart();
        foreach (var name in names)
        {
            writer.WriteDictionaryEntryStart();
            writer.WriteString(name);
            write(ref writer, name);
        }

        writer.WriteDictionaryEnd(all);
    }

    private static void Reply(MethodContext context, string? signature, Writing? body)
    {
        // Callers that flagged no reply get nothing written.
        if (context.NoReplyExpected) return;
        var writer = context.CreateReplyWriter(signature);
        try
        {
            // The writer is disposed even when the body writer throws.
            body?.Invoke(ref writer);
            context.Reply(writer.CreateMessage());
        }
        finally
        {
            writer.Dispose();
        }
    }

    private void Signal(string path, string iface, string member, string? signature = null, Writing? body = null)
    {
        var writer = _bus.GetMessageWriter();
        try
        {
            // The null destination broadcasts the signal. TrySendMessage's result is ignored, so a
            // failed send is dropped silently.
            writer.WriteSignalHeader(null, path, iface, member, signature);
            body?.Invoke(ref writer);
            _bus.TrySendMessage(writer.CreateMessage());
        }
        finally
        {
            writer.Dispose();
        }
    }

    /// <summary>
    /// These delegates exist because Action cannot take a ref parameter, and the writer must be
    /// passed by ref so the body writes reach the caller's writer.
    /// </summary>
    private delegate void Writing(ref MessageWriter writer);

    private delegate void PropertyWriting(ref MessageWriter writer, string name);

    /// <summary>Serves one object path; introspection gets the interface the path serves.</summary>
    private sealed class Handler(string path, Action<MethodContext> handle) : IPathMethodHandler
    {
        public string Path => path;

        /// <summary>
        /// Only the exact path is served, not any path below it.
        /// </summary>
        public bool HandlesChildPaths => false;

        public ValueTask HandleMethodAsync(MethodContext context)
        {
            // Introspection gets a bare element naming the one interface the path serves.
            if (context.IsDBusIntrospectRequest)
            {
                var served = path == ItemPath ? Item : Menu;
                context.ReplyIntrospectXml([Encoding.UTF8.GetBytes($"<interface name=\"{served}\"/>\n")], Array.Empty<string>());
            }
            else
            {
                handle(context);
            }

            return ValueTask.CompletedTask;
        }
    }
}
