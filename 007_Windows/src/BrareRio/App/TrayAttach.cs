using System;

namespace BrareRio.App;

/// <summary>How the shell knows the icon: by its guid, or by its window and id.</summary>
internal enum TrayIdentity
{
    None,
    GuidId,
    WindowId,
}

/// <summary>The calls the shell answers about an icon.</summary>
internal enum TrayVerb
{
    Add,
    Modify,
    Remove,
    Exists,
}

internal enum TrayAttachOutcome
{
    /// <summary>The shell took no icon.</summary>
    Failed,
    /// <summary>The icon sits under the guid.</summary>
    Accepted,
    /// <summary>The guid was refused and the icon sits under the window identity.</summary>
    TookWithoutGuid,
    /// <summary>No guid was asked for and the icon sits under the window identity.</summary>
    WindowOnly,
}

/// <summary>
/// The order in which an icon is put before the shell. The guid comes first, since the shell keeps
/// the user's placement under it; the window identity is the fallback that always works. Each step
/// is a call that says whether the shell took it.
/// </summary>
internal static class TrayAttach
{
    public static TrayAttachOutcome Run(bool useGuid, Func<TrayVerb, TrayIdentity, bool> call)
    {
        ArgumentNullException.ThrowIfNull(call);
        if (!useGuid)
        {
            return call(TrayVerb.Add, TrayIdentity.WindowId) ? TrayAttachOutcome.WindowOnly : TrayAttachOutcome.Failed;
        }
        // A guid still held from a process that ended without removing it refuses the add, so it
        // is removed and added once more before the window identity is taken.
        if (call(TrayVerb.Add, TrayIdentity.GuidId)
            || (call(TrayVerb.Remove, TrayIdentity.GuidId) && call(TrayVerb.Add, TrayIdentity.GuidId)))
        {
            return TrayAttachOutcome.Accepted;
        }
        return call(TrayVerb.Add, TrayIdentity.WindowId) ? TrayAttachOutcome.TookWithoutGuid : TrayAttachOutcome.Failed;
    }

    public static TrayIdentity IdentityOf(TrayAttachOutcome outcome) => outcome switch
    {
        TrayAttachOutcome.Accepted => TrayIdentity.GuidId,
        TrayAttachOutcome.TookWithoutGuid or TrayAttachOutcome.WindowOnly => TrayIdentity.WindowId,
        _ => TrayIdentity.None,
    };

    /// <summary>
    /// Moves an icon held under the window identity back to the guid. TookWithoutGuid means the
    /// guid was refused again and the icon is back under the window; Failed means the window's
    /// icon could not be taken down, and it stays as it was.
    /// </summary>
    public static TrayAttachOutcome Retry(Func<TrayVerb, TrayIdentity, bool> call)
    {
        ArgumentNullException.ThrowIfNull(call);
        if (!call(TrayVerb.Remove, TrayIdentity.WindowId))
        {
            return TrayAttachOutcome.Failed;
        }
        if (call(TrayVerb.Add, TrayIdentity.GuidId))
        {
            return TrayAttachOutcome.Accepted;
        }
        return call(TrayVerb.Add, TrayIdentity.WindowId) ? TrayAttachOutcome.TookWithoutGuid : TrayAttachOutcome.Failed;
    }

    /// <summary>
    /// Puts back an icon the shell lost under the guid. True only when it was gone and is there
    /// again; an icon still in place asks for nothing.
    /// </summary>
    public static bool Recover(Func<TrayVerb, TrayIdentity, bool> call)
    {
        ArgumentNullException.ThrowIfNull(call);
        return !call(TrayVerb.Exists, TrayIdentity.GuidId) && call(TrayVerb.Add, TrayIdentity.GuidId);
    }
}
