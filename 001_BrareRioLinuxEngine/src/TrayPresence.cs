namespace BrareRio.Linux.Engine;

/// <summary>
/// What the tray icon shows, separate from how it draws it.
/// Deciding which of <c>up-to-date</c>, <c>paused</c>, <c>error</c> and
/// the rest is the sync state is the engine's job; drawing a picture for
/// it is the desktop's.
/// </summary>
public sealed record TrayPresence
{
    /// <summary>
    /// The longest tooltip; a longer one is cut and ends in an ellipsis.
    /// </summary>
    public const int MaxTooltipLength = 127;

    public const string Product = "Miritia Drive";

    public required string Icon { get; init; }
    public required string Title { get; init; }
    public string Detail { get; init; } = string.Empty;

    /// <summary>
    /// A line about desktop services that are not working, shown first in
    /// the tooltip.
    /// </summary>
    public string Alert { get; init; } = string.Empty;

    /// <summary>
    /// What hovering over the item says: the product and title, then the
    /// detail, with any alert ahead of them all.
    /// </summary>
    public string Tooltip
    {
        get
        {
            // Without a title the product stands alone, with no separator.
            var subject = Title.Length == 0 ? Product : $"{Product} - {Title}";
            // The detail goes on its own line under the product and title.
            var tooltip = Detail.Length == 0 ? subject : $"{subject}\n{Detail}";

            // What has gone wrong comes first, so a truncation does not cut it.
            if (Alert.Length > 0) tooltip = $"{Alert}\n{tooltip}";

            // Keeping MaxTooltipLength - 1 characters and adding one ellipsis character makes a
            // cut tooltip exactly the limit: 200 characters become 126 plus "…", 127 in all.
            return tooltip.Length <= MaxTooltipLength
                ? tooltip
                : tooltip[..(MaxTooltipLength - 1)] + "…";
        }
    }

    /// <summary>
    /// An empty title makes the tooltip the product name alone.
    /// </summary>
    public static TrayPresence Starting { get; } = new TrayPresence { Icon = "signed-out", Title = string.Empty };

    /// <summary>What the tray shows for a sync state.</summary>
    /// <param name="refusal">
    /// The daemon's last refusal, shown while the engine holds still.
    /// </param>
    /// <param name="awaitingBrowser">
    /// The engine is connecting and the sign-in browser is open.
    /// </param>
    /// <param name="services">
    /// Desktop services that are not working, shown as the alert.
    /// </param>
    public static TrayPresence For(
        SyncStatus status, TrayStrings strings, string? refusal = null,
        SyncStage stage = SyncStage.Running, bool awaitingBrowser = false,
        ServiceBanner? services = null)
    {
        ArgumentNullException.ThrowIfNull(status);
        ArgumentNullException.ThrowIfNull(strings);

        // The alert is laid over whichever state Of chose, so service problems show in every
        // state. With no banner the alert stays empty.
        var presence = Of(status, strings, refusal, stage, awaitingBrowser);
        return services is null
            ? presence
            : presence with { Alert = strings.ServiceLine(services) };
    }

    static TrayPresence Of(SyncStatus status, TrayStrings strings,
        string? refusal, SyncStage stage, bool awaitingBrowser)
    {
        // While connecting, the tray says it is signing in, or asks to
        // finish in the browser when that is open.
        if (stage == SyncStage.Connecting && status.Activity == SyncActivity.Working)
        {
            // The sign-in check runs before the refusal check, so a refusal is never shown while
            // connecting. The browser case reuses the signed-out icon.
            return awaitingBrowser
                ? new TrayPresence
                {
                    Icon = "signed-out",
                    Title = strings.AwaitingBrowser,
                    Detail = strings.FinishInBrowser,
                }
                : new TrayPresence { Icon = "working", Title = strings.SigningIn };
        }

        // A refusal is shown only while the engine holds still; the other
        // states already say something sharper.
        if (refusal is not null && status.Activity is SyncActivity.UpToDate or SyncActivity.Paused)
        {
            // This outranks a pause reason: a paused engine with a refusal shows the refusal, not
            // why it paused.
            return new TrayPresence
            {
                Icon = "offline",
                Title = strings.Refused,
                Detail = strings.RefusedBecause(refusal),
            };
        }

        // The default arm covers UpToDate and any activity not named above.
        return status.Activity switch
        {
            SyncActivity.SignedOut => new TrayPresence
            {
                Icon = "signed-out",
                Title = strings.SignedOut,
            },

            SyncActivity.Error => new TrayPresence
            {
                Icon = "error",
                Title = strings.NeedsAttention,
                Detail = Problems(status, strings),
            },

            // A dropped connection gets its own word.
            SyncActivity.Offline => new TrayPresence
            {
                Icon = "offline",
                Title = strings.Offline,
                Detail = Waiting(status, strings),
            },

            SyncActivity.Paused => new TrayPresence
            {
                Icon = "paused",
                Title = strings.Paused,
                Detail = status.Because is { } reason
                    ? strings.Reason(reason)

                    // Without a reason, say what is still waiting.
                    : Waiting(status, strings),
            },

            SyncActivity.Working => new TrayPresence
            {
                Icon = "working",
                Title = strings.Working,
                Detail = Waiting(status, strings),
            },

            // The account hold outranks a tight quota, and "up to date"
            // alone would hide it.
            _ => new TrayPresence
            {
                Icon = "up-to-date",
                Title = strings.UpToDate,
                Detail = status.AccountHold is { } hold
                    ? strings.Reason(hold)
                    : status.QuotaIsTight
                        ? strings.QuotaTight(status.Fullness)
                        : string.Empty,
            },
        };
    }

    static string Problems(SyncStatus status, TrayStrings strings)
    {
        // At most two lines are added. With neither count above zero the detail is empty.
        var lines = new List<string>(2);

        if (status.Tally.Failed > 0) lines.Add(strings.Failed(status.Tally.Failed));
        if (status.Tally.Unsyncable > 0) lines.Add(strings.Unsyncable(status.Tally.Unsyncable));

        return string.Join(strings.Separator, lines);
    }

    /// <summary>
    /// Nothing outstanding gives an empty detail rather than a zero count.
    /// </summary>
    static string Waiting(SyncStatus status, TrayStrings strings) =>
        status.Tally.Outstanding > 0
            ? strings.Pending(status.Tally.Outstanding)
            : string.Empty;
}
