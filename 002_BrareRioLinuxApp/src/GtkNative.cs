using BrareRio.Linux.Engine;
using BrareRio.Linux.Portals;
using Tmds.DBus.Protocol;

namespace BrareRio.Linux.App;

/// <summary>What GTK 4.8 leaves to the desktop: its colour preference and its session bus.</summary>
internal static class GtkNative
{
    private static readonly Lazy<Task<DBusConnection?>> Session = new(ConnectAsync);

    /// <summary>
    /// Follows the desktop's dark preference (the Settings portal's color-scheme, 1 = dark), since
    /// GTK 4.8 does not read it itself. Applied once the portal answers, on the calling thread.
    /// </summary>
    public static void PreferDark(Gtk.Settings settings)
    {
        ArgumentNullException.ThrowIfNull(settings);
        _ = ApplyAsync(settings);
    }

    /// <summary>The session bus, opened once; null where there is none.</summary>
    public static Task<DBusConnection?> SessionBusAsync() => Session.Value;

    private static async Task ApplyAsync(Gtk.Settings settings)
    {
        if (await SessionBusAsync().ConfigureAwait(true) is not { } bus) return;
        MessageBuffer call;
        using (var writer = bus.GetMessageWriter())
        {
            writer.WriteMethodCallHeader(Portal.Service, Portal.Path, "org.freedesktop.portal.Settings", "Read", "ss");
            writer.WriteString("org.freedesktop.appearance");
            writer.WriteString("color-scheme");
            call = writer.CreateMessage();
        }

        try
        {
            // Read answers a variant holding the variant of the value.
            var scheme = await bus.CallMethodAsync(call, static (message, _) => message.GetBodyReader().ReadVariantValue())
                .ConfigureAwait(true);
            while (scheme.Type == VariantValueType.Variant) scheme = scheme.GetVariantValue();
            if (scheme.Type == VariantValueType.UInt32 && scheme.GetUInt32() == 1) settings.GtkApplicationPreferDarkTheme = true;
        }
        catch (Exception exception) when (exception is DBusExceptionBase or InvalidOperationException)
        {
            Journal.Note("apparence", Portal.Failure(exception));
        }
    }

    private static async Task<DBusConnection?> ConnectAsync()
    {
        try
        {
            var bus = new DBusConnection(DBusAddress.Session ?? throw new InvalidOperationException("no session bus"));
            await bus.ConnectAsync().ConfigureAwait(false);
            return bus;
        }
        catch (Exception exception) when (exception is DBusExceptionBase or InvalidOperationException or IOException
                                              or System.Net.Sockets.SocketException)
        {
            Journal.Note("bureau", exception.GetType().Name);
            return null;
        }
    }
}
