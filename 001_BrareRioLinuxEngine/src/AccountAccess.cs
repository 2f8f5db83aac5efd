using System.Text.Json;
using BrareRio.Core.Api;
using BrareRio.Core.Index;
using BrareRio.Core.Sync;

namespace BrareRio.Linux.Engine;

/// <summary>
/// What the account itself will allow, as the service describes it.
/// </summary>
/// <remarks>
/// This is a per-account condition, decided up front for the account as a whole, so that the account is set
/// aside in a state that says what it is waiting for instead of sending work that is known to be refused.
///
/// <para>
/// The account is described by its tenant, its access and its usage, and nothing else.</para>
/// </remarks>
public static class AccountAccess
{
    /// <summary>
    /// This account is full. Free an amount of space, or ask for a larger plan; in both cases the answer is
    /// given to the service, not to the device, so nothing here changes until it has been.
    /// </summary>
    public const string NoRoom = "quota_exceeded";

    /// <summary>
    /// Why this account cannot be synchronised now, if it cannot.
    /// </summary>
    /// <param name="account">The account's details, as just read from the service.</param>
    /// <returns>
    /// The reason to pause this account on, or <see langword="null"/> when it can be synchronised.
    /// </returns>
    public static PauseReason? HoldFor(AccountInfo account)
    {
        ArgumentNullException.ThrowIfNull(account);

        var access = account.Access;
        if (!access.Read && !access.Write && !access.Delete &&
            account.Tenant.State is ("active" or ""))
        {
            // An active tenant that reports no access at all is a response that does not describe access,
            // and the account is treated as unrestricted. An empty state is treated as active.
            return null;
        }

        if (!access.Read)
        {
            return PauseReason.AccountSuspended;
        }

        if (!access.Write)
        {
            return access.Delete ? PauseReason.QuotaFull : PauseReason.ReadOnly;
        }

        return NoRoomLeft(account) ? PauseReason.QuotaFull : null;
    }

    /// <summary>
    /// The operation kinds an account with this much access cannot carry at all — the work set aside before a
    /// byte is asked for.
    /// </summary>
    /// <remarks>
    /// This is the same rule as <see cref="HoldFor"/>, turned into the kinds of work it holds back.
    /// </remarks>
    public static IReadOnlySet<OperationKind> Withheld(AccountInfo account)
    {
        var hold = HoldFor(account);
        return hold switch
        {
            // While the service still allows writing, only uploads bring more bytes and have to wait;
            // otherwise every write waits, and deletes, which free room, go on.
            PauseReason.QuotaFull => account.Access.Write ? BringsBytes : Writes,

            // Uploading, renaming, moving, deleting and making folders all change the drive.
            PauseReason.ReadOnly => ChangesTheDrive,

            // The account is not usable at all: every kind is refused.
            PauseReason.AccountSuspended => Everything,

            _ => Nothing,
        };
    }

    /// <summary>True when what stopped an operation was the account itself, and re-asking it will keep failing
    /// until the account gets what it needs — more room, a larger plan, or restored access.</summary>
    public static bool IsAccountHold(PauseReason? hold) =>
        hold is PauseReason.QuotaFull or PauseReason.ReadOnly or PauseReason.AccountSuspended;

    /// <summary>
    /// The entries whose work is held back while an account is full, each marked as queued under
    /// <see cref="NoRoom"/>. A folder creation that has no entry yet is listed by its path.
    /// </summary>
    public static IReadOnlyList<IndexedEntry> WaitingForRoom(LocalIndex index, PendingWork work)
    {
        ArgumentNullException.ThrowIfNull(index);
        ArgumentNullException.ThrowIfNull(work);

        var names = new List<IndexedEntry>();
        foreach (var operation in work.Waiting(NoRoom, Window))
        {
            // The operation is about an entry this device knows: list that entry as waiting for room.
            if (operation.EntryId is { } id)
            {
                var entry = index.Find(id);
                if (entry is not null)
                {
                    names.Add(entry with { SyncState = SyncState.Queued, ErrorCode = NoRoom });
                }

                continue;
            }

            // Without an entry id, the work is a folder creation named by its path, read out of the
            // operation itself.
            var path = PathOf(operation);
            if (path is { Length: > 0 })
            {
                names.Add(new()
                {
                    EntryId = Guid.Empty,
                    Name = IndexPaths.Name(path),
                    Kind = EntryKind.Folder,
                    RemotePath = path,
                    SyncState = SyncState.Queued,
                    ErrorCode = NoRoom,
                });
            }
        }

        return names;
    }

    /// <summary>
    /// The path an operation's parameters carry, if they carry one.
    /// </summary>
    /// <remarks>
    /// Only an operation without an entry id, a folder creation, reaches this.
    /// </remarks>
    private static string? PathOf(Operation operation)
    {
        try
        {
            return JsonSerializer.Deserialize(operation.Payload, WorkJson.Default.WorkPayload)?.Path;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// Whether the account has no room left under its tenant's ceiling.
    /// </summary>
    /// <remarks>True only when the tenant has declared a ceiling: zero is a tenant without one
    /// (<see cref="TenantInfo.QuotaBytes"/>), and a full account is never declared there.</remarks>
    private static bool NoRoomLeft(AccountInfo account) =>
        account.Tenant.QuotaBytes > 0 && !(account.Usage.AvailableBytes > 0);

    /// <summary>
    /// Operations looked back at when deciding what an account is waiting for.
    /// </summary>
    const int Window = 100;

    static readonly IReadOnlySet<OperationKind> Nothing = new HashSet<OperationKind>();

    static readonly IReadOnlySet<OperationKind> BringsBytes = new HashSet<OperationKind>
    {
        OperationKind.Upload,
    };

    static readonly IReadOnlySet<OperationKind> Writes = new HashSet<OperationKind>
    {
        OperationKind.Upload,
        OperationKind.Move,
        OperationKind.Rename,
        OperationKind.CreateFolder,
    };

    static readonly IReadOnlySet<OperationKind> ChangesTheDrive = new HashSet<OperationKind>(Writes)
    {
        OperationKind.Trash,
    };

    static readonly IReadOnlySet<OperationKind> Everything = new HashSet<OperationKind>(Enum.GetValues<OperationKind>());
}
