using System;
using System.Runtime.Versioning;
using Microsoft.Web.WebView2.Core;
using BrareRio.Linux.Engine;
using Windows.Win32;

namespace BrareRio.App;

/// <summary>
/// The WebView2 runtime is one per machine rather than part of this app, so its absence
/// is checked before anything loads it. A check that depends on the very component being
/// absent has to be a query of the machine and not an attempt to create a control.
/// </summary>
[SupportedOSPlatform("windows10.0.19041.0")]
internal static class WebViewRuntime
{
    public static readonly Uri Download = new("https://go.microsoft.com/fwlink/p/?LinkId=2124703");

    public static string? Version()
    {
        try
        {
            // This queries the installed runtime without creating a control.
            var version = CoreWebView2Environment.GetAvailableBrowserVersionString();
            // An empty version string is treated the same as a missing runtime.
            return version is { Length: > 0 } ? version : null;
        }
        catch (Exception error) when (error is not OutOfMemoryException)
        {
            Journal.Note("webview2", error);
            return null;
        }
    }

    public static void OpenDownload()
    {
        try
        {
            new WindowsDesktop().Browse(Download);
        }
        catch (Exception error) when (error is System.ComponentModel.Win32Exception or InvalidOperationException)
        {
            Journal.Note("webview2", error);
        }
    }
}
