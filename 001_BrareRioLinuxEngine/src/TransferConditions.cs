namespace BrareRio.Linux.Engine;

/// <summary>
/// What the connection under the device will let us do.
/// </summary>
public readonly record struct TransferConditions(
    bool Offline,
    bool Metered,
    bool Roaming,
    bool ApproachingDataLimit,
    bool OverDataLimit,
    bool SavingEnergy)
{
    /// <summary>
    /// The default has every flag false, so Held gives null and hydration is allowed.
    /// </summary>
    public static TransferConditions Unknown => default;

    /// <summary>Why transfers should pause, or <c>null</c> if they may run.</summary>
    public PauseReason? Held(TransferPreferences preferences)
    {
        ArgumentNullException.ThrowIfNull(preferences);

        // Offline, over the data limit and roaming pause whatever the
        // preferences say.
        if (Offline) return PauseReason.Offline;
        // The checks run in order and the first match wins, so an offline device that is also over
        // its limit reports Offline.
        if (OverDataLimit) return PauseReason.OverDataLimit;
        if (Roaming) return PauseReason.Roaming;
        // Nearing a data limit is treated like a metered connection and is reported as Metered.
        if ((Metered || ApproachingDataLimit) && !preferences.OnMeteredConnections)
            return PauseReason.Metered;
        if (SavingEnergy && !preferences.WhileSavingEnergy) return PauseReason.SavingEnergy;

        return null;
    }

    /// <summary>Whether opening files may use the connection at all.</summary>
    /// <remarks>
    /// Metered, roaming, near a data limit and at one may all hold sync back
    /// and still allow hydration: the person asked to open this file.
    /// Offline is the only one that refuses.
    /// </remarks>
    public bool AllowsHydration => !Offline;

    /// <summary>
    /// A reason without its own arm here falls back to the bare "paused".
    /// </summary>
    public static string ErrorCode(PauseReason reason) => reason switch
    {
        PauseReason.Offline => "paused_offline",
        PauseReason.OverDataLimit => "paused_over_data_limit",
        PauseReason.Roaming => "paused_roaming",
        PauseReason.Metered => "paused_metered",
        PauseReason.SavingEnergy => "paused_saving_energy",
        PauseReason.ByHand => "paused_by_hand",
        PauseReason.QuotaFull => "paused_quota_full",
        PauseReason.ReadOnly => "paused_read_only",
        PauseReason.AccountSuspended => "paused_account_suspended",
        _ => "paused",
    };
}
