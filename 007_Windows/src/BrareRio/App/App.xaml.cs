using System;
using System.Linq;
using System.Runtime.Versioning;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;

namespace BrareRio.App;

/// <summary>
/// The process. It lives in the notification area and goes on with no window open; only the
/// tray's Quit ends it.
/// </summary>
[SupportedOSPlatform("windows10.0.19041.0")]
public partial class App : Application
{
    private Shell? _shell;

    public App()
    {
        InitializeComponent();
        // Closing the last window leaves the tray and the sync running.
        DispatcherShutdownMode = DispatcherShutdownMode.OnExplicitShutdown;
    }

    protected override void OnLaunched(LaunchActivatedEventArgs args)
    {
        // The launch arguments of a desktop app are read from the command line.
        var background = Environment.GetCommandLineArgs().Skip(1).Contains(Shell.Background, StringComparer.Ordinal);
        _shell = new Shell(DispatcherQueue.GetForCurrentThread());
        _shell.Start(background);
    }
}
