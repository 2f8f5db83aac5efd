using System;

namespace WebKit;

/// <summary>
/// A policy decision about a navigation: following a link or opening a new window. Its action
/// tells where the navigation leads.
/// </summary>
[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
[GObject.Handle<WebKit.Internal.NavigationPolicyDecisionHandle>]
public sealed class NavigationPolicyDecision : WebKit.PolicyDecision, GObject.GTypeProvider, GObject.InstanceFactory
{
    protected internal NavigationPolicyDecision(WebKit.Internal.NavigationPolicyDecisionHandle handle) : base(handle)
    {
    }
    public static new GObject.Type GetGType()
    {
        return (GObject.Type) WebKit.Internal.NavigationPolicyDecision.GetGType();
    }
    /// <summary>
    /// Adds a toggle reference and drops none: the decision belongs to the signal emission.
    /// </summary>
    static object GObject.InstanceFactory.Create(System.IntPtr ptr, bool ownsHandle)
    {
        var handle = new WebKit.Internal.NavigationPolicyDecisionHandle(ptr);
        WebKit.NavigationPolicyDecision instance = new WebKit.NavigationPolicyDecision(handle);
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        return instance;
    }
    /// <summary>
    /// Gets the value of the #WebKitNavigationPolicyDecision:navigation-action property.
    /// </summary>
    /// <returns>The #WebKitNavigationAction triggering this policy decision.</returns>
    public WebKit.NavigationAction GetNavigationAction()
    {
        // The action belongs to the decision, so the wrapper keeps its own copy.
        var __result = WebKit.Internal.NavigationPolicyDecision.GetNavigationAction(this.Handle.DangerousGetHandle());
        return new WebKit.NavigationAction(__result.OwnedCopy());
    }
}
