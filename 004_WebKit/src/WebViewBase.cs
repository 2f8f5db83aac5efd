using System;

namespace WebKit;

/// <summary>
/// The widget part of a web view: what lets a view sit in a GTK window.
/// </summary>
[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
[GObject.Handle<WebKit.Internal.WebViewBaseHandle>]
public class WebViewBase : Gtk.Widget, GObject.GTypeProvider
{
    protected internal WebViewBase(WebKit.Internal.WebViewBaseHandle handle) : base(handle)
    {
    }
    public static new GObject.Type GetGType()
    {
        return (GObject.Type) WebKit.Internal.WebViewBase.GetGType();
    }
}
