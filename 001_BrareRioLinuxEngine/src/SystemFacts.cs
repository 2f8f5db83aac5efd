namespace BrareRio.Linux.Engine;

using System.Runtime.InteropServices;
using System.Text.Json.Serialization;

/// <summary>
/// Describes the machine a report came from.
/// </summary>
public sealed record SystemFacts
{
    /// <summary>
    /// Gets the distribution name or identifier, <c>Fedora</c>, for instance.
    /// </summary>
    [JsonPropertyName("distribution")]
    public string Distribution { get; init; }

    /// <summary>
    /// Gets the version of that distribution.
    /// </summary>
    [JsonPropertyName("distribution_version")]
    public string DistributionVersion { get; init; }

    /// <summary>
    /// Gets the kernel release.
    /// </summary>
    [JsonPropertyName("kernel")]
    public string Kernel { get; init; }

    /// <summary>
    /// Gets the processor architecture.
    /// </summary>
    [JsonPropertyName("architecture")]
    public string Architecture { get; init; } = RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant();

    /// <summary>
    /// Gets the desktop environment in use.
    /// </summary>
    [JsonPropertyName("desktop")]
    public string Desktop { get; init; }

    /// <summary>
    /// Gets the session type, Wayland or X11.
    /// </summary>
    [JsonPropertyName("session")]
    public string Session { get; init; }

    /// <summary>
    /// Gets how the application was installed.
    /// </summary>
    [JsonPropertyName("packaging")]
    public required string Packaging { get; init; }

    /// <summary>
    /// Gets the Flatpak runtime, when there is one.
    /// </summary>
    [JsonPropertyName("flatpak_runtime")]
    public string? FlatpakRuntime { get; init; }

    /// <summary>
    /// Gets the Flatpak version, when there is one.
    /// </summary>
    [JsonPropertyName("flatpak_version")]
    public string? FlatpakVersion { get; init; }

    /// <summary>
    /// Gets the .NET version the engine is running on.
    /// </summary>
    [JsonPropertyName("dotnet")]
    public string DotNet { get; init; } = Environment.Version.ToString();

    /// <summary>
    /// Gets how long the machine has been up.
    /// </summary>
    [JsonPropertyName("uptime_seconds")]
    public long UptimeSeconds { get; init; }

    /// <summary>
    /// Gets the local offset from UTC, in minutes.
    /// </summary>
    [JsonPropertyName("utc_offset_minutes")]
    public int UtcOffsetMinutes { get; init; }

    /// <summary>
    /// Gets the file system the drive folder lives on.
    /// </summary>
    [JsonPropertyName("folder_file_system")]
    public string FolderFileSystem { get; init; }

    /// <summary>
    /// Gets whether the drive folder reports real creation times.
    /// </summary>
    [JsonPropertyName("folder_birth_times")]
    public bool? FolderBirthTimes { get; init; }

    /// <summary>
    /// Gets the free space on the drive folder's file system, in gibibytes.
    /// </summary>
    [JsonPropertyName("folder_free_gb")]
    public long? FolderFreeGigabytes { get; init; }

    /// <summary>
    /// Gets the limit on inotify watches per user.
    /// </summary>
    [JsonPropertyName("inotify_max_watches")]
    public long? InotifyMaxWatches { get; init; }

    /// <summary>
    /// Gets the limit on inotify instances per user.
    /// </summary>
    [JsonPropertyName("inotify_max_instances")]
    public long? InotifyMaxInstances { get; init; }

    /// <summary>
    /// Gets how many directories this process is watching right now.
    /// </summary>
    [JsonPropertyName("inotify_watches")]
    public long InotifyWatches { get; init; }

    /// <summary>
    /// Gets whether the machine reports itself offline.
    /// </summary>
    [JsonPropertyName("offline")]
    public bool Offline { get; init; }

    /// <summary>
    /// Gets whether the active connection is metered.
    /// </summary>
    [JsonPropertyName("metered")]
    public bool Metered { get; init; }

    /// <summary>
    /// Gets how the drive starts and notifies.
    /// </summary>
    [JsonPropertyName("autostart")]
    public string? Autostart { get; init; }

    /// <summary>
    /// Gets which secret store is in use.
    /// </summary>
    [JsonPropertyName("keyring")]
    public required string Keyring { get; init; }

    /// <summary>
    /// Gets the detail a collector found and this class has no field for.
    /// </summary>
    [JsonPropertyName("host")]
    public IReadOnlyDictionary<string, string> Host { get; init; } = new Dictionary<string, string>();
}
