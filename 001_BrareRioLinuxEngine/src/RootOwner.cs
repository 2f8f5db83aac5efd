using System.Text.Json;
using System.Text.Json.Serialization;

namespace BrareRio.Linux.Engine;

/// <summary>
/// The claim file (root.json) that says which account's tree the sync root holds. One account
/// at a time: another account's claim is never written over.
/// </summary>
public sealed class RootOwner(string path)
{
    /// <summary>The claim standing; null when there is none or it cannot be read.</summary>
    public RootClaim? Read()
    {
        try { return File.Exists(path) ? JsonSerializer.Deserialize(File.ReadAllText(path), RootJson.Default.RootClaim) : null; }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException or JsonException)
        {
            Journal.Note("racine", $"revendication illisible ({error.GetType().Name})");
            return null;
        }
    }

    /// <summary>
    /// Claims <paramref name="root"/> for <paramref name="tenant"/>. False when another account
    /// holds the claim; the same account moving its root writes the new one.
    /// </summary>
    public bool Claim(Guid tenant, string root)
    {
        ArgumentException.ThrowIfNullOrEmpty(root);
        if (Read() is { } held && held.Tenant != tenant) return false;
        if (Path.GetDirectoryName(path) is { Length: > 0 } directory) Directory.CreateDirectory(directory);
        // Written beside, then moved over: the claim is whole or the old one stands.
        var staging = path + ".tmp";
        File.WriteAllText(staging, JsonSerializer.Serialize(new RootClaim { Root = root, Tenant = tenant }, RootJson.Default.RootClaim));
        File.Move(staging, path, overwrite: true);
        return true;
    }

    /// <summary>Whether the folder holds nothing; a folder that cannot be read is not empty.</summary>
    public static bool Empty(string folder)
    {
        try { return !Directory.Exists(folder) || !Directory.EnumerateFileSystemEntries(folder).Any(); }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException) { return false; }
    }

    /// <summary>The accounts (folder names) that already have an index under the data folder.</summary>
    public static IReadOnlyList<string> Indexed(string stateRoot)
    {
        try
        {
            return Directory.Exists(stateRoot)
                ? [.. Directory.EnumerateDirectories(stateRoot)
                    .Where(folder => Guid.TryParseExact(Path.GetFileName(folder), "N", out _)
                        && File.Exists(Path.Combine(folder, "index.db")))
                    .Select(folder => Path.GetFileName(folder))]
                : [];
        }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException) { return []; }
    }
}

[JsonSourceGenerationOptions(WriteIndented = true)]
[JsonSerializable(typeof(RootClaim))]
internal sealed partial class RootJson : JsonSerializerContext;
