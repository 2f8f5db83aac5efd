/*
 * Maps each bound class's GType to a factory that builds that class, so native objects get wrapped
 * as the right managed type. RegisterTypes calls the generic Register once per class, and every
 * class is listed for Linux only. Register checks the running OS against the given platforms, then
 * passes the class's GetGType result and Create method to DynamicInstanceFactory. Failures are
 * caught one class at a time, so one bad type doesn't stop the rest from registering.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Registers the bound classes with GObject, so a native object is wrapped as its own class and
/// not as its nearest registered parent: a navigation's decision must come as a
/// NavigationPolicyDecision.
/// </summary>
internal static class TypeRegistration
{
    /// <summary>
    /// On any OS other than Linux, every call below matches no platform and registers nothing.
    /// </summary>
    internal static void RegisterTypes()
    {
        Register<WebKit.ClipboardPermissionRequest>(OSPlatform.Linux);
        Register<WebKit.ColorChooserRequest>(OSPlatform.Linux);
        Register<WebKit.ContextMenu>(OSPlatform.Linux);
        Register<WebKit.EditorState>(OSPlatform.Linux);
        Register<WebKit.FaviconDatabase>(OSPlatform.Linux);
        Register<WebKit.FileChooserRequest>(OSPlatform.Linux);
        Register<WebKit.FindController>(OSPlatform.Linux);
        Register<WebKit.FormSubmissionRequest>(OSPlatform.Linux);
        Register<WebKit.GeolocationManager>(OSPlatform.Linux);
        Register<WebKit.GeolocationPermissionRequest>(OSPlatform.Linux);
        Register<WebKit.HitTestResult>(OSPlatform.Linux);
        Register<WebKit.InputMethodContext>(OSPlatform.Linux);
        Register<WebKit.MediaKeySystemPermissionRequest>(OSPlatform.Linux);
        // NavigationPolicyDecision and ResponsePolicyDecision are listed alongside their parent
        // PolicyDecision, so each decision is built as its own subclass.
        Register<WebKit.NavigationPolicyDecision>(OSPlatform.Linux);
        Register<WebKit.PermissionRequestHelper>(OSPlatform.Linux);
        Register<WebKit.PointerLockPermissionRequest>(OSPlatform.Linux);
        Register<WebKit.PolicyDecision>(OSPlatform.Linux);
        Register<WebKit.PrintOperation>(OSPlatform.Linux);
        Register<WebKit.ResponsePolicyDecision>(OSPlatform.Linux);
        Register<WebKit.SecurityManager>(OSPlatform.Linux);
        Register<WebKit.Settings>(OSPlatform.Linux);
        Register<WebKit.URIRequest>(OSPlatform.Linux);
        Register<WebKit.URIResponse>(OSPlatform.Linux);
        Register<WebKit.URISchemeRequest>(OSPlatform.Linux);
        Register<WebKit.URISchemeResponse>(OSPlatform.Linux);
        Register<WebKit.UserContentManager>(OSPlatform.Linux);
        Register<WebKit.UserMediaPermissionRequest>(OSPlatform.Linux);
        Register<WebKit.WebContext>(OSPlatform.Linux);
        Register<WebKit.WebView>(OSPlatform.Linux);
        Register<WebKit.WebsitePolicies>(OSPlatform.Linux);
    }

    /// <summary>
    /// The constraint lets the static GetGType and Create members be called through T;
    /// supportedPlatforms lists where the native type exists.
    /// </summary>
    private static void Register<T>(params OSPlatform[] supportedPlatforms) where T : GObject.InstanceFactory, GObject.GTypeProvider
    {
        try
        {
            // Array.Exists returns false for an empty platform list, so a call with no platforms
            // registers nothing.
            if (Array.Exists(supportedPlatforms, RuntimeInformation.IsOSPlatform))
                GObject.Internal.DynamicInstanceFactory.Register(T.GetGType(), T.Create);
        }
        catch (Exception e)
        {
            // An exception from GetGType, Create or Register is only written to debug output,
            // which Debug.WriteLine drops in release builds. The class stays unregistered, and
            // RegisterTypes goes on to the next one.
            Debug.WriteLine($"Could not register type '{typeof(T).Name}': {e.Message}");
        }
    }
}
