using System;

namespace WebKit;

/// <summary>
/// The settings of a web view. Each setting is a GObject property, read and written by its name.
/// </summary>
[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
[GObject.Handle<WebKit.Internal.SettingsHandle>]
public sealed class Settings : GObject.Object, GObject.GTypeProvider, GObject.InstanceFactory
{
    protected internal Settings(WebKit.Internal.SettingsHandle handle) : base(handle)
    {
    }
    public static new GObject.Type GetGType()
    {
        return (GObject.Type) WebKit.Internal.Settings.GetGType();
    }
    /// <summary>
    /// Adds a toggle reference and drops none: the settings belong to their view.
    /// </summary>
    static object GObject.InstanceFactory.Create(System.IntPtr ptr, bool ownsHandle)
    {
        var handle = new WebKit.Internal.SettingsHandle(ptr);
        WebKit.Settings instance = new WebKit.Settings(handle);
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        return instance;
    }
    /// <summary>
    /// Whether the inspector and other developer tools are available.
    /// </summary>
    public bool EnableDeveloperExtras
    {
        get => WebKit.Settings.EnableDeveloperExtrasPropertyDefinition.Get(this);
        set => WebKit.Settings.EnableDeveloperExtrasPropertyDefinition.Set(this, value);
    }
    public static readonly GObject.Property<bool, WebKit.Settings> EnableDeveloperExtrasPropertyDefinition = new GObject.Property<bool, WebKit.Settings>("enable-developer-extras", "EnableDeveloperExtras");
    /// <summary>
    /// Whether pages may show content fullscreen.
    /// </summary>
    public bool EnableFullscreen
    {
        get => WebKit.Settings.EnableFullscreenPropertyDefinition.Get(this);
        set => WebKit.Settings.EnableFullscreenPropertyDefinition.Set(this, value);
    }
    public static readonly GObject.Property<bool, WebKit.Settings> EnableFullscreenPropertyDefinition = new GObject.Property<bool, WebKit.Settings>("enable-fullscreen", "EnableFullscreen");
    /// <summary>
    /// Whether pages may capture camera and microphone streams.
    /// </summary>
    public bool EnableMediaStream
    {
        get => WebKit.Settings.EnableMediaStreamPropertyDefinition.Get(this);
        set => WebKit.Settings.EnableMediaStreamPropertyDefinition.Set(this, value);
    }
    public static readonly GObject.Property<bool, WebKit.Settings> EnableMediaStreamPropertyDefinition = new GObject.Property<bool, WebKit.Settings>("enable-media-stream", "EnableMediaStream");
    /// <summary>
    /// Whether pages left by navigation are kept for going back and forward.
    /// </summary>
    public bool EnablePageCache
    {
        get => WebKit.Settings.EnablePageCachePropertyDefinition.Get(this);
        set => WebKit.Settings.EnablePageCachePropertyDefinition.Set(this, value);
    }
    public static readonly GObject.Property<bool, WebKit.Settings> EnablePageCachePropertyDefinition = new GObject.Property<bool, WebKit.Settings>("enable-page-cache", "EnablePageCache");
    /// <summary>
    /// Whether the page's console messages are also written to standard output.
    /// </summary>
    public bool EnableWriteConsoleMessagesToStdout
    {
        get => WebKit.Settings.EnableWriteConsoleMessagesToStdoutPropertyDefinition.Get(this);
        set => WebKit.Settings.EnableWriteConsoleMessagesToStdoutPropertyDefinition.Set(this, value);
    }
    public static readonly GObject.Property<bool, WebKit.Settings> EnableWriteConsoleMessagesToStdoutPropertyDefinition = new GObject.Property<bool, WebKit.Settings>("enable-write-console-messages-to-stdout", "EnableWriteConsoleMessagesToStdout");
    /// <summary>
    /// Whether scripts may read and write the clipboard.
    /// </summary>
    public bool JavascriptCanAccessClipboard
    {
        get => WebKit.Settings.JavascriptCanAccessClipboardPropertyDefinition.Get(this);
        set => WebKit.Settings.JavascriptCanAccessClipboardPropertyDefinition.Set(this, value);
    }
    public static readonly GObject.Property<bool, WebKit.Settings> JavascriptCanAccessClipboardPropertyDefinition = new GObject.Property<bool, WebKit.Settings>("javascript-can-access-clipboard", "JavascriptCanAccessClipboard");
    /// <summary>
    /// Whether scripts may open windows without a user gesture.
    /// </summary>
    public bool JavascriptCanOpenWindowsAutomatically
    {
        get => WebKit.Settings.JavascriptCanOpenWindowsAutomaticallyPropertyDefinition.Get(this);
        set => WebKit.Settings.JavascriptCanOpenWindowsAutomaticallyPropertyDefinition.Set(this, value);
    }
    public static readonly GObject.Property<bool, WebKit.Settings> JavascriptCanOpenWindowsAutomaticallyPropertyDefinition = new GObject.Property<bool, WebKit.Settings>("javascript-can-open-windows-automatically", "JavascriptCanOpenWindowsAutomatically");
}
