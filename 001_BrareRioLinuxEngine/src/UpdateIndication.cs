namespace BrareRio.Linux.Engine;

/// <summary>
/// Miritia's own updates on Linux: the packages are updated by the system's
/// package manager, so the client neither checks nor installs, and always
/// answers <c>Unmanaged</c>.
/// </summary>
public sealed class PackageUpdates : IUpdates
{
    /// <summary>Nothing to check: the package manager owns updates.</summary>
    public Task<UpdateCheck> CheckAsync(CancellationToken cancellationToken = default)
        => Task.FromResult(new UpdateCheck(UpdateState.Unmanaged));

    /// <summary>Nothing to install: the package manager owns updates.</summary>
    public Task<UpdateCheck> InstallAsync(CancellationToken cancellationToken = default)
        => Task.FromResult(new UpdateCheck(UpdateState.Unmanaged));

    /// <summary>The one instance of this process.</summary>
    public static PackageUpdates Instance { get; } = new();
}

/// <summary>The state of an update check, with an optional code.</summary>
public sealed record UpdateCheck(UpdateState State, string? Code = null);
