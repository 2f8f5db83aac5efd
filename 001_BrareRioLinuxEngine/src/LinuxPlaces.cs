namespace BrareRio.Linux.Engine;

/// <summary>
/// What the machine is made of at the top of it, which is what decides whether a synced folder pointed there is a
/// folder the person keeps files in or the one their system lives in.
/// </summary>
public static class LinuxPlaces
{
    /// <summary>The directories the system is made of, shared by every account.</summary>
    public static readonly IReadOnlyList<string> System =
    [
        "/bin", "/boot", "/dev", "/etc", "/lib", "/lib32", "/lib64", "/libx32", "/opt", "/proc",
        "/root", "/run", "/sbin", "/snap", "/srv", "/sys", "/tmp", "/usr", "/var"
    ];

    /// <summary>What an account holds of its own state under its home directory.</summary>
    public static readonly IReadOnlyList<string> HomeState =
        [".cache", ".config", ".gnupg", ".local", ".mozilla", ".pki", ".ssh", ".thunderbird", ".var"];

    /// <summary>Every root the machine is made of, given the account's home directory.</summary>
    public static IEnumerable<string> Beneath(string home)
    {
        foreach (var root in System)
            yield return root;

        foreach (var state in HomeState)
            yield return Path.Combine(home, state);
    }

    /// <summary>
    /// Whether the path is the root, lies within one of the system's roots, or is the account's home directory or one
    /// of its ancestors.
    /// </summary>
    public static bool IsSystem(string full, string home)
    {
        ArgumentNullException.ThrowIfNull(full);
        ArgumentNullException.ThrowIfNull(home);

        if (full == "/")
            return true;

        foreach (var root in Beneath(home))
        {
            // Matching on the root plus "/" keeps "/usrx" from counting as inside "/usr". The
            // comparison is ordinal and case-sensitive.
            if (full == root || full.StartsWith(root + "/", StringComparison.Ordinal))
                return true;
        }

        var account = home.TrimEnd('/');

        // A path the home directory lies beneath counts as system too. For example, "/home" is
        // system for a home of "/home/u/", since a folder there would take in the whole account.
        return full == account || account.StartsWith(full.TrimEnd('/') + "/", StringComparison.Ordinal);
    }
}
