/*
 * Collects version and environment facts for the About page of the settings. These facts are the
 * GTK, WebKitGTK and bindings-assembly versions, GLib read from the loaded shared library, tray
 * and keyring states from the two callbacks, whether proxy variables are set, and each desktop
 * portal's version. ReadPortalsAsync fills a lock-guarded dictionary of portal versions. Read
 * copies whatever that dictionary holds at the moment it runs. So a Read before or during the
 * portal read returns no portal keys or only some of them.
 */
using System.Runtime.InteropServices;
using BrareRio.Linux.Portals;
using Tmds.DBus.Protocol;

namespace BrareRio.Linux.App;

/// <summary>Relevé pour Paramètres → À propos.</summary>
internal sealed class HostFacts(Func<bool?> keyring, Func<bool?> tray)
{
    /// <summary>
    /// Each name becomes a key "portal_" plus its lowercase form; for example "OpenURI" gives
    /// "portal_openuri".
    /// </summary>
    private static readonly string[] Portals = ["Background", "FileChooser", "Inhibit", "NetworkMonitor", "Notification", "OpenURI", "PowerProfileMonitor", "Secret",
        "Settings", "Trash"];
    /// <summary>
    /// Both spellings are listed because environment variable names are case-sensitive on Linux.
    /// </summary>
    private static readonly string[] ProxyVariables = ["https_proxy", "HTTPS_PROXY", "http_proxy", "HTTP_PROXY", "all_proxy", "ALL_PROXY"];
    private readonly Dictionary<string, string> _portals = new(StringComparer.Ordinal);
    /// <summary>
    /// The awaits in ReadPortalsAsync resume without the captured context, so its writes can
    /// overlap a Read on another thread; both sides take this lock.
    /// </summary>
    private readonly Lock _gate = new();

    /// <summary>
    /// Static, so the window's bridge can report the WebKit version without a HostFacts instance.
    /// </summary>
    public static string WebKitVersion => Version(WebKit.Functions.GetMajorVersion(), WebKit.Functions.GetMinorVersion(), WebKit.Functions.GetMicroVersion());

    /// <summary>Lit la version de chaque portail.</summary>
    public async Task ReadPortalsAsync(DBusConnection bus)
    {
        foreach (string name in Portals)
        {
            // Portals are queried one after another in list order, and a null version is stored as
            // "none".
            uint? version = await Portal.VersionAsync(bus, "org.freedesktop.portal." + name).ConfigureAwait(false);
            lock (_gate) _portals["portal_" + name.ToLowerInvariant()] = version is { } v ? v.ToString(System.Globalization.CultureInfo.InvariantCulture) : "none";
        }
    }

    /// <summary>Donne le relevé ; la version de GLib manque si elle ne peut être lue.</summary>
    public IReadOnlyDictionary<string, string> Read()
    {
        Dictionary<string, string> facts = new(StringComparer.Ordinal)
        {
            ["gtk"] = Version(Gtk.Functions.GetMajorVersion(), Gtk.Functions.GetMinorVersion(), Gtk.Functions.GetMicroVersion()),
            ["webkitgtk"] = WebKitVersion,
            ["gircore"] = typeof(Gtk.Application).Assembly.GetName().Version?.ToString(3) ?? "unknown",
        };
        bool? trayState = tray();
        // Maps the three states: null gives "unknown", true gives "registered" and false gives
        // "none".
        facts["tray"] = trayState is null ? "unknown" : trayState.Value ? "registered" : "none";
        bool? keyringState = keyring();
        facts["keyring_state"] = keyringState is null ? "unknown" : keyringState.Value ? "available" : "unavailable";
        facts["proxy"] = Proxy();
        // When GLib can't be read, the key is left out instead of being stored as "unknown".
        if (GLibVersion() is { } glib) facts["glib"] = glib;
        // Copying under the lock gives a consistent snapshot of the portal entries read so far.
        lock (_gate) foreach ((string portal, string value) in _portals) facts[portal] = value;
        return facts;
    }

    /// <summary>Prend en compte seulement les variables de proxy connues.</summary>
    private static string Proxy() => ProxyVariables.Any(name => !string.IsNullOrEmpty(Environment.GetEnvironmentVariable(name))) ? "environment" : "none";

    /// <summary>Lit la version de libglib liée.</summary>
    private static string? GLibVersion()
    {
        try
        {
            // Only a missing library or a missing symbol returns null; any other failure
            // propagates to Read.
            IntPtr library = NativeLibrary.Load("libglib-2.0.so.0");
            // The exports are addresses of GLib's version variables, so ReadInt32 reads their
            // current values.
            return Version((uint)Marshal.ReadInt32(NativeLibrary.GetExport(library, "glib_major_version")),
                (uint)Marshal.ReadInt32(NativeLibrary.GetExport(library, "glib_minor_version")),
                (uint)Marshal.ReadInt32(NativeLibrary.GetExport(library, "glib_micro_version")));
        }
        catch (Exception caught) when (caught is DllNotFoundException or EntryPointNotFoundException) { return null; }
    }

    /// <summary>
    /// For example, 2, 80 and 3 give "2.80.3", with no culture-specific digits or separators.
    /// </summary>
    private static string Version(uint major, uint minor, uint micro) => FormattableString.Invariant($"{major}.{minor}.{micro}");
}
