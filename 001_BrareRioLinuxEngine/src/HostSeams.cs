using System.Reflection;

namespace BrareRio.Linux.Engine;

/// <summary>Which installation this is: the released one, or the development one beside it.</summary>
public enum ClientChannel { Production, Development }

/// <summary>What the data folder says about who owns it.</summary>
public enum FolderMark { Empty, Occupied, Production, Development, Unmarked }

/// <summary>The running version of the program.</summary>
public static class AppVersion
{
    /// <summary>The launched assembly's version, in the form <see cref="Version.TryParse(string?, out Version?)"/> reads.</summary>
    public static string Current { get; } =
        (Assembly.GetEntryAssembly() ?? typeof(AppVersion).Assembly).GetName().Version?.ToString() ?? "0.0.0.0";
}

/// <summary>What the desktop opens for the engine: folders, files and web pages.</summary>
public interface IDesktop
{
    void ShowFolder(string folder);
    void ShowFile(string file);
    void Open(string file);
    void Browse(Uri address);
}

/// <summary>Starting the program with the session.</summary>
public interface IStartupSwitch
{
    Task<StartupState> ReadAsync();
    Task<StartupState> SetAsync(bool enabled);
}

/// <summary>Where an update check or install left things.</summary>
public enum UpdateState { Unpackaged, Unmanaged, UpToDate, Available, Required, UpdateInstalled }

/// <summary>Checks for and installs the program's updates.</summary>
public interface IUpdates
{
    Task<UpdateCheck> CheckAsync(CancellationToken cancellationToken = default);
    Task<UpdateCheck> InstallAsync(CancellationToken cancellationToken = default);
}

/// <summary>Drops a file's local content and keeps its place.</summary>
public interface IDehydrator
{
    bool Dehydrate(string path);
}
