using BrareRio.Linux.Engine;

namespace BrareRio.Tests;

/// <summary>
/// Where a test keeps folders that the engine must take for a person's own: beside the test binaries, or else
/// under the home folder or /home, since the temporary folder and root's home count as system ones.
/// </summary>
internal static class Places
{
    private static readonly string Home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

    public static readonly string Own = new[]
    {
        AppContext.BaseDirectory, Path.Combine(Home, "miritia-tests"), "/home/miritia-tests", "/mnt/miritia-tests",
    }.Select(Path.TrimEndingDirectorySeparator).First(place => !LinuxPlaces.IsSystem(place, Home));

    public static string New(string name) =>
        Directory.CreateDirectory(Path.Combine(Own, name + "-" + Guid.NewGuid().ToString("N"))).FullName;
}
