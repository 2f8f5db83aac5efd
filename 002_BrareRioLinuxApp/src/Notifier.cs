/*
 * Turns engine state into a single desktop notification whose fixed id makes each new one replace
 * the last. Tick feeds Alerts with status, account, restoration, download, backup and disk-space
 * facts, then asks it for due lines. Saw forwards single activity records. Free space is read at
 * most once a minute, and when the notifications preference is off, pending alerts are cleared
 * instead of shown.
 */
using BrareRio.Core.Index;
using BrareRio.Linux.Engine;
using BrareRio.Linux.Portals;

namespace BrareRio.Linux.App;

/// <summary>Tient une seule notification du programme.</summary>
internal sealed class Notifier
{
    /// <summary>Action qui ouvre Activité.</summary>
    public const string OpenActivity = "open-activity";
    /// <summary>Action qui ouvre À propos.</summary>
    public const string OpenAbout = "open-about";
    /// <summary>
    /// Every notification is sent under this id, so the desktop shows at most one at a time.
    /// </summary>
    private const string Id = "news";
    private readonly Alerts _alerts;
    private DateTimeOffset _diskReadAt;
    private Gtk.Application _app;

    public Notifier(Gtk.Application app)
    {
        _app = app;
        _alerts = new Alerts();
        // MinValue makes the first Tick read the disk.
        _diskReadAt = DateTimeOffset.MinValue;
    }

    public void Saw(ActivityRecord line) => _alerts.Saw(line);

    /// <summary>Ne lit la place disponible qu'une fois par minute.</summary>
    public void Tick(SyncService service, TrayStrings strings)
    {
        ArgumentNullException.ThrowIfNull(service);
        _alerts.Saw(service.Status);
        _alerts.SawAccount(service.Trouble, service.Status.AccountHold, service.SignInEndRemembered);
        _alerts.SawRestorations(service.Restorations);
        _alerts.SawDownloads(service.DownloadsRefused, service.GraceDeleteAt, service.GraceDownloadUntil);
        // This check runs before the preference test, so refused downloads are shown even with
        // notifications off; clicking opens Activity.
        if (_alerts.DownloadsRefused(strings) is { } held) Show(new[] { held }, OpenActivity);
        try
        {
            // Backup read errors other than out-of-memory are ignored; without a backup service,
            // the pending count is reported as 0.
            if (service.Backups is { } backups)
            {
                _alerts.Saw(backups.List());
                _alerts.SawBackupPending(backups.Tally.Pending);
            }
            else _alerts.SawBackupPending(0);
        }
        catch (Exception caught) when (caught is not OutOfMemoryException) { }
        Disk(service.Root);
        // With the preference off, Due is never asked and pending alerts are dropped.
        if (!service.Preferences.Notifications) { _alerts.Clear(); return; }
        IReadOnlyList<string>? lines = _alerts.Due(strings);
        // A null or empty list shows nothing.
        if (lines is { Count: > 0 }) Show(lines);
    }

    /// <summary>Montre une notification avec l'action donnée.</summary>
    public void Say(string line, string action) => Show([line], action);

    /// <summary>Remplace la notification existante avec ses actions.</summary>
    private void Show(IReadOnlyList<string> lines, string action = OpenActivity)
    {
        try
        {
            Gio.Notification notification = Gio.Notification.New("Miritia Drive");
            notification.SetBody(string.Join('\n', lines));
            // The "app." prefix targets an application action; for example, OpenActivity becomes
            // "app.open-activity".
            notification.SetDefaultAction("app." + action);
            _app.SendNotification(Id, notification);
        }
        catch (GLib.GException caught) { Journal.Note("notifications", caught); }
    }

    private void Disk(string root)
    {
        DateTimeOffset now = DateTimeOffset.UtcNow;
        // For example, after a read at 12:00:00, ticks before 12:01:00 return at once.
        if (now - _diskReadAt < TimeSpan.FromMinutes(1)) return;
        // The time is updated before the read, so a missing root or a failed read also waits a
        // full minute before retrying.
        _diskReadAt = now;
        try
        {
            if (Directory.Exists(root))
            {
                // DriveInfo is built from the root path, so the space reported is that of the
                // drive holding the root.
                DriveInfo drive = new(root);
                _alerts.SawDisk(drive.AvailableFreeSpace, drive.TotalSize);
            }
        }
        catch (Exception caught) when (caught is IOException or UnauthorizedAccessException or ArgumentException) { }
    }
}
