/*
 * Wraps a native message body handle as a GLib boxed record, so generic GObject code can build
 * instances through the InstanceFactory and read the raw pointer through GetHandle. Equality and
 * hashing defer to the handle, and Dispose releases it.
 */
namespace Soup;

/// <summary>
/// Boxed record wrapper over a message body. Equality goes by handle.
/// </summary>
[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public sealed class MessageBody : GLib.BoxedRecord, GObject.GTypeProvider, GObject.InstanceFactory, System.IEquatable<Soup.MessageBody>, System.IDisposable
{
    public Soup.Internal.MessageBodyOwnedHandle Handle { get; }

    public MessageBody(Soup.Internal.MessageBodyOwnedHandle handle)
    {
        Handle = handle;
    }

    /// <summary>
    /// A borrowed pointer goes through FromUnowned, so both paths give the wrapper an owned handle
    /// type to dispose.
    /// </summary>
    static object GObject.InstanceFactory.Create(nint handle, bool ownsHandle) => new Soup.MessageBody(ownsHandle ? new Soup.Internal.MessageBodyOwnedHandle(handle) : Soup.Internal.MessageBodyOwnedHandle.FromUnowned(handle));

    public static GObject.Type GetGType() => (GObject.Type) Internal.MessageBody.GetGType();

    nint GLib.BoxedRecord.GetHandle() => this.Handle.DangerousGetHandle();

    public bool Equals(Soup.MessageBody? other)
    {
        if (other is null) return false;
        if (ReferenceEquals(this, other)) return true;
        return this.Handle.Equals(other.Handle);
    }

    /// <summary>
    /// Reference equality short-circuits; any object that is not a MessageBody becomes null and so
    /// compares false.
    /// </summary>
    public override bool Equals(object? obj) => ReferenceEquals(this, obj) || Equals(obj as Soup.MessageBody);

    public override int GetHashCode() => this.Handle.GetHashCode();

    public void Dispose()
    {
        this.Handle.Dispose();
    }
}
