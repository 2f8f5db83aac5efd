using System;
using System.Diagnostics.CodeAnalysis;
using static WebKit.Internal.PermissionRequest;

namespace WebKit;

/// <summary>
/// Interface for implementing permission requests.
/// </summary>
public interface PermissionRequest : GObject.NativeObject, GObject.GTypeProvider, System.IDisposable
{
    /// <summary>
    /// Resolves the native GType through the internal binding, so the generic wrapping code can
    /// find the type for any implementer of this interface.
    /// </summary>
    static GObject.Type GObject.GTypeProvider.GetGType() => WebKit.Internal.PermissionRequest.GetGType();

    /// <summary>
    /// Allow the action that triggered the request.
    /// </summary>
    void Allow();

    /// <summary>
    /// Deny the action that triggered the request.
    /// </summary>
    void Deny();
}
