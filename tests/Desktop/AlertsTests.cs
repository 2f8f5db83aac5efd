/*
 * Checks Alerts, which watches sync status beats, activity records, and backup, restoration,
 * account, disk, download and backup-folder readings. Due returns the notices gathered since the
 * last call, worded by TrayStrings, or null when there are none. The tests show that a pass is
 * judged from its end state, that a fresh instance's first readings only set a baseline, and that
 * a state already told is not told again until it changes in the way each test shows.
 */
using BrareRio.Core.Index;
using BrareRio.Linux.App;
using BrareRio.Linux.Engine;
using BrareRio.Linux.Engine.Backups;

namespace BrareRio.Tests.Desktop;

public class AlertsTests
{
    private static readonly TrayStrings Words = TrayStrings.English;

    /// <summary>
    /// Builds a status beat with only the fields these tests look at: activity, unsyncable count,
    /// used bytes and quota.
    /// </summary>
    private static SyncStatus Status(SyncActivity activity, int unsyncable = 0, long used = 0, long quota = 0) =>
        new() { Activity = activity, Tally = new SyncTally { Unsyncable = unsyncable }, UsedBytes = used, QuotaBytes = quota };

    /// <summary>
    /// One activity record, successful unless told otherwise.
    /// </summary>
    private static ActivityRecord Line(ActivityDirection direction, bool succeeded = true) =>
        new() { Direction = direction, Kind = ActivityKind.Added, Succeeded = succeeded };

    [Fact]
    public void A_pass_is_told_once_when_it_settles_up_to_date()
    {
        var alerts = new Alerts();
        alerts.Saw(Status(SyncActivity.Working));
        alerts.Saw(Line(ActivityDirection.Upload));
        alerts.Saw(Line(ActivityDirection.Down));
        alerts.SawBackupPending(3);
        alerts.SawBackupPending(1);
        // Nothing is due while the pass is still Working.
        Assert.Null(alerts.Due(Words));

        alerts.Saw(Status(SyncActivity.UpToDate));

        // The pass is told when the status settles at UpToDate, with counts taken from the
        // activity and backup readings seen during it.
        Assert.Equal([Words.SyncFinished(1, 1, 2)], alerts.Due(Words)!);
        alerts.Saw(Status(SyncActivity.UpToDate));
        // A second UpToDate with no new activity tells nothing.
        Assert.Null(alerts.Due(Words));
    }

    [Fact]
    public void Conflicts_and_failures_are_told_when_the_pass_stops_even_short_of_up_to_date()
    {
        var alerts = new Alerts();
        alerts.Saw(Status(SyncActivity.Working));
        alerts.Saw(Line(ActivityDirection.Conflict));
        alerts.Saw(Line(ActivityDirection.Upload, succeeded: false));

        // An Error beat also ends the pass. Conflicts and failed uploads are told, in that order,
        // and no finished notice is given.
        alerts.Saw(Status(SyncActivity.Error));

        Assert.Equal([Words.Conflicts(1), Words.UploadsFailed(1)], alerts.Due(Words)!);
    }

    [Fact]
    public void A_pass_between_two_beats_is_told_and_a_conflict_under_a_standing_error()
    {
        var alerts = new Alerts();
        alerts.Saw(Status(SyncActivity.UpToDate));
        alerts.Saw(Line(ActivityDirection.Upload));
        // Activity between two UpToDate beats counts as a pass even though no Working beat came
        // between them.
        alerts.Saw(Status(SyncActivity.UpToDate));
        Assert.Equal([Words.SyncFinished(1, 0, 0)], alerts.Due(Words)!);

        alerts.Saw(Line(ActivityDirection.Conflict));
        alerts.Saw(Status(SyncActivity.Error));

        Assert.Equal([Words.Conflicts(1)], alerts.Due(Words)!);
    }

    [Fact]
    public void What_a_fresh_process_reads_first_is_where_it_starts_from()
    {
        var alerts = new Alerts();
        // A fresh instance's first readings, here three unsyncables, no restorations and a
        // remembered session end, only set a baseline, so nothing is due.
        alerts.Saw(Status(SyncActivity.UpToDate, unsyncable: 3));
        alerts.SawRestorations(0);
        alerts.SawAccount("session_ended", null, signInEndRemembered: true);
        Assert.Null(alerts.Due(Words));

        alerts.Saw(Status(SyncActivity.UpToDate, unsyncable: 4));
        alerts.SawRestorations(1);
        alerts.SawAccount("session_ended", null, signInEndRemembered: false);

        // A rise to four unsyncables, a restoration and a session end that is not remembered are
        // all told, in this order.
        Assert.Equal([Words.Unsyncables(4), Words.CatalogRestored, Words.SessionEnded], alerts.Due(Words)!);
    }

    [Fact]
    public void The_quota_is_told_as_it_fills_each_step_once()
    {
        var alerts = new Alerts();
        alerts.Saw(Status(SyncActivity.UpToDate, used: 92, quota: 100));
        alerts.Saw(Status(SyncActivity.UpToDate, used: 95, quota: 100));
        // 92% is told as 0.92; the rise to 95% is not told separately.
        Assert.Equal([Words.QuotaNearlyFull(0.92)], alerts.Due(Words)!);

        alerts.Saw(Status(SyncActivity.UpToDate, used: 100, quota: 100));
        alerts.Saw(Status(SyncActivity.UpToDate, used: 99, quota: 100));

        // Reaching 100% is told as QuotaFull, and dropping back to 99% tells nothing.
        Assert.Equal([Words.QuotaFull], alerts.Due(Words)!);
    }

    [Fact]
    public void Low_disk_space_is_told_again_only_after_it_recovered_twice_the_bound()
    {
        var alerts = new Alerts();
        alerts.SawDisk(Alerts.DiskLowBytes / 2, 100 * Alerts.DiskLowBytes);
        // Recovering to 1.5 times DiskLowBytes is not enough to rearm the notice, so the next low
        // reading tells nothing new and only one notice is due.
        alerts.SawDisk(Alerts.DiskLowBytes * 3 / 2, 100 * Alerts.DiskLowBytes);
        alerts.SawDisk(Alerts.DiskLowBytes / 2, 100 * Alerts.DiskLowBytes);
        Assert.Single(alerts.Due(Words)!);

        // Recovering to three times the bound, above twice it, rearms the notice, so the next low
        // reading is told with its free bytes.
        alerts.SawDisk(Alerts.DiskLowBytes * 3, 100 * Alerts.DiskLowBytes);
        alerts.SawDisk(Alerts.DiskLowBytes / 2, 100 * Alerts.DiskLowBytes);

        Assert.Equal([Words.DiskLow(Alerts.DiskLowBytes / 2)], alerts.Due(Words)!);
    }

    [Fact]
    public void Refused_downloads_are_told_once_per_deadline_and_cleared_notices_stay_untold()
    {
        var alerts = new Alerts();
        var deadline = new DateTimeOffset(2027, 1, 15, 0, 0, 0, TimeSpan.Zero);
        alerts.SawDownloads(true, null, null);
        Assert.Equal(Words.DownloadsRefused(null), alerts.DownloadsRefused(Words));
        alerts.SawDownloads(true, null, null);
        // The same refusal with no deadline is not told twice; a new deadline is told again.
        Assert.Null(alerts.DownloadsRefused(Words));
        alerts.SawDownloads(true, deadline, null);
        Assert.Equal(Words.DownloadsRefused(deadline), alerts.DownloadsRefused(Words));

        alerts.SawRestorations(0);
        alerts.SawRestorations(1);
        // Clear drops the restoration notice built up from 0 to 1, so nothing is due.
        alerts.Clear();
        Assert.Null(alerts.Due(Words));
    }

    [Fact]
    public void First_backups_are_told_when_they_finish_together_when_several_do()
    {
        var alerts = new Alerts();
        // A folder counts as having run once LastRunAt is set.
        BackupFolder Folder(long id, bool run) => new() { Id = id, Name = "F" + id, LocalPath = "/f", RemotePath = "f", Enabled = true, Phase = BackupPhase.Idle, LastRunAt = run ? DateTimeOffset.UnixEpoch : null };
        alerts.Saw([Folder(1, false), Folder(2, false), Folder(3, false)]);
        alerts.Saw([Folder(1, true), Folder(2, false), Folder(3, false)]);
        // The first reading only set the baseline; folder 1's first finished run is told by its
        // name.
        Assert.Equal([Words.BackupDone("F1")], alerts.Due(Words)!);

        alerts.Saw([Folder(1, true), Folder(2, true), Folder(3, true)]);

        // Two folders finishing in the same reading are told together as a count.
        Assert.Equal([Words.BackupsDone(2)], alerts.Due(Words)!);
    }
}
