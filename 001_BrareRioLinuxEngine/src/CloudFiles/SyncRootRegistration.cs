namespace BrareRio.Linux.Engine.CloudFiles;

// How the folder's file explorer view is registered. Cloud Files exists only on
// Windows; on Linux nothing is registered and registration is refused.
public static class SyncRootRegistration
{
    public const int ProblemProperty = 1;

    public enum Outcome { Unchanged, Refreshed, Created, Kept, Taken }

    /// <summary>
    /// The tenant id is written as 32 hex digits without hyphens after "Miritia!".
    /// </summary>
    public static string IdFor(Guid tenantId) => $"Miritia!{tenantId:N}";

    /// <summary>
    /// The backup id follows a second '!', so backup 7 ends in "!7".
    /// </summary>
    public static string BackupIdFor(Guid tenantId, long backupId) =>
        $"{IdFor(tenantId)}!{backupId}";

    public static bool IsAvailable() => false;

    /// <summary>
    /// Always throws. IsAvailable is false here, so callers can check it first.
    /// </summary>
    public static Task<Outcome> RegisterAsync(Guid tenantId, string folder, string displayName, string iconResource) =>
        throw new PlatformNotSupportedException("Cloud Files does not exist on Linux");

    public static Task<Outcome> RegisterBackupAsync(Guid tenantId, long backupId, string folder, string displayName, string iconResource) =>
        throw new PlatformNotSupportedException("Cloud Files does not exist on Linux");

    /// <summary>
    /// Unregistering does nothing instead of throwing, so teardown can call it unconditionally.
    /// </summary>
    public static void Unregister(Guid tenantId) { }

    public static void UnregisterBackup(Guid tenantId, long backupId) { }

    public static bool IsRegistered(Guid tenantId) => false;
}
