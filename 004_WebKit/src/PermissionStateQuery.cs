using WebKit.Internal;
using System;
using System.Runtime.Versioning;
using System.Diagnostics.CodeAnalysis;
using static WebKit.Internal.PermissionStateQuery;
using GObject.Internal;

namespace WebKit;

/// <summary>
/// Boxed record wrapper for a permission state query. It owns its handle and releases it through
/// Dispose, so it must not be used after disposal.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class PermissionStateQuery : GLib.BoxedRecord, GObject.GTypeProvider, GObject.InstanceFactory, IEquatable<PermissionStateQuery>, IDisposable
{
    /// <summary>
    /// An (owned) pointer to the underlying unmanaged structure.
    /// </summary>
    public PermissionStateQueryOwnedHandle Handle { get; }
        
    /// <summary>
    /// Constructs a new instance of <see cref="PermissionStateQuery"/> using the provided <paramref name="handle"/>.
    /// </summary>
    /// <param name="handle">A pointer to the unmanaged data.</param>
    public PermissionStateQuery(PermissionStateQueryOwnedHandle handle)
    {
        Handle = handle;
        // Registers memory pressure for the native allocation, so the collector accounts for it
        // when deciding when to run.
        Handle.SetMemoryPressure();
    }

    /// <summary>
    /// An owned pointer is adopted directly. An unowned one goes through FromUnowned instead, so
    /// the wrapper's disposal matches whether a reference was actually handed over.
    /// </summary>
    static object GObject.InstanceFactory.Create(IntPtr handle, bool ownsHandle) => new PermissionStateQuery(ownsHandle ? new PermissionStateQueryOwnedHandle(handle) : PermissionStateQueryOwnedHandle.FromUnowned(handle));
    public static GObject.Type GetGType() => WebKit.Internal.PermissionStateQuery.GetGType();

    /// <summary>
    /// Finish the permissions state query with <paramref name="state"/> as a result.
    /// </summary>
    /// <param name="state">The permissions state obtained for this request</param>
    [Version("2.40")]
    public void Finish(PermissionState state)
    {
        WebKit.Internal.PermissionStateQuery.Finish(Handle, state);
    }

    /// <summary>
    /// Get the name of the permissions identifying this request.
    /// </summary>
    /// <returns>The name this request corresponds to.</returns>
    [Version("2.40")]
    public string GetName()
    {
        // The native name is converted into a managed string, so the returned value does not
        // depend on this query staying alive.
        return WebKit.Internal.PermissionStateQuery.GetName(Handle).ConvertToString();
    }

    /// <summary>
    /// Get the security origin this query refers to.
    /// </summary>
    /// <returns><see cref="SecurityOrigin"/> corresponding to this query.</returns>
    [Version("2.40")]
    public SecurityOrigin GetSecurityOrigin()
    {
        var result = WebKit.Internal.PermissionStateQuery.GetSecurityOrigin(Handle);

        // The origin is wrapped through OwnedCopy, so the returned SecurityOrigin holds its own
        // copy rather than borrowing the query's pointer.
        return new SecurityOrigin(result.OwnedCopy());
    }

    /// <summary>
    /// Takes a reference on this <see cref="PermissionStateQuery"/>.
    /// </summary>
    /// <returns>valid reference to the same <see cref="PermissionStateQuery"/></returns>
    [Version("2.40")]
    public WebKit.PermissionStateQuery Ref()
    {
        var result = WebKit.Internal.PermissionStateQuery.Ref(Handle);

        // Returns a new wrapper around the newly referenced handle, not this instance. The two
        // compare equal only if their handles do.
        return new PermissionStateQuery(result);
    }

    /// <summary>
    /// Unrefs a previously reffed <see cref="PermissionStateQuery"/>.
    /// </summary>
    [Version("2.40")]
    public void Unref()
    {
        // Drops a native reference directly. Pair it with an earlier Ref, because Dispose releases
        // the handle separately.
        WebKit.Internal.PermissionStateQuery.Unref(Handle);
    }

    /// <summary>
    /// Raw pointer used for boxed record marshalling. It is valid only until Dispose.
    /// </summary>
    IntPtr GLib.BoxedRecord.GetHandle() => Handle.DangerousGetHandle();

    /// <summary>
    /// Determines whether the <see cref="PermissionStateQuery"/> is equal to another <see cref="PermissionStateQuery"/>.
    /// </summary>
    /// <param name="other">The <see cref="PermissionStateQuery"/> to compare with.</param>
    /// <returns><c>true</c>, if both <see cref="PermissionStateQuery"/> are equal, <c>false</c> otherwise.</returns>
    public bool Equals(PermissionStateQuery? other)
    {
        if(other is null) return false;
        if(ReferenceEquals(this, other)) return true;

        // Compared by handle, so separate wrappers over the same native query are equal.
        return Handle.Equals(other.Handle);
    }

    /// <summary>
    /// Determines whether the <see cref="PermissionStateQuery" /> is equal to another <see cref="PermissionStateQuery" />.
    /// </summary>
    /// <param name="obj">The <see cref="PermissionStateQuery" /> to compare with.</param>
    /// <returns><c>true</c>, if both <see cref="PermissionStateQuery" /> are equal, <c>false</c> otherwise.</returns>
    public override bool Equals(object? obj)
    {
        if(ReferenceEquals(this, obj)) return true;

        return obj is PermissionStateQuery other && Equals(other);
    }
    
    /// <summary>
    /// Generates a hash code for this <see cref="PermissionStateQuery" />.
    /// </summary>
    /// <returns>A hash code for this <see cref="PermissionStateQuery" />.</returns>
    public override int GetHashCode()
    {
        return Handle.GetHashCode();
    }

    /// <summary>
    /// Disposes this instance. Afterwards this instance <b>must not</b> be used anymore.
    /// </summary>
    public void Dispose()
    {
        Handle.Dispose();
    }
}
