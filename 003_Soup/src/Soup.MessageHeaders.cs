/*
 * Wraps a native header list as a GLib boxed record, created either from a header type through New
 * or from a raw pointer through the InstanceFactory. Append and GetList marshal C# strings into
 * temporary UTF-8 buffers, call the native functions with the list handle, and free the buffers
 * afterwards. Equality and hashing defer to the handle, and Dispose releases it.
 */
namespace Soup;

/// <summary>
/// Boxed record wrapper over the reference-counted header list. Equality goes by handle.
/// </summary>
[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public sealed class MessageHeaders : GLib.BoxedRecord, GObject.GTypeProvider, GObject.InstanceFactory, System.IEquatable<Soup.MessageHeaders>, System.IDisposable
{
    public Soup.Internal.MessageHeadersOwnedHandle Handle { get; }

    public MessageHeaders(Soup.Internal.MessageHeadersOwnedHandle handle)
    {
        Handle = handle;
    }

    /// <summary>
    /// When ownsHandle is false, the pointer goes through FromUnowned instead of being adopted
    /// directly as an owned handle.
    /// </summary>
    static object GObject.InstanceFactory.Create(nint handle, bool ownsHandle) => new Soup.MessageHeaders(ownsHandle ? new Soup.Internal.MessageHeadersOwnedHandle(handle) : Soup.Internal.MessageHeadersOwnedHandle.FromUnowned(handle));

    public static Soup.MessageHeaders New(Soup.MessageHeadersType type)
    {
        return new Soup.MessageHeaders(Internal.MessageHeaders.New(type));
    }

    public static GObject.Type GetGType() => (GObject.Type) Internal.MessageHeaders.GetGType();

    public void Append(string name, string value)
    {
        // The using declarations keep both UTF-8 buffers alive across the native call and free
        // them when the method exits.
        using var nameOwnedHandle = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(name);
        using var valueOwnedHandle = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(value);
        Internal.MessageHeaders.Append(this.Handle, nameOwnedHandle, valueOwnedHandle);
    }

    /// <summary>
    /// Every value of the header, joined with ", " (null when the header is absent).
    /// </summary>
    public string? GetList(string name)
    {
        using var nameOwnedHandle = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(name);
        // ConvertToString turns the native result into a managed string before the name buffer is
        // freed at method exit.
        return Internal.MessageHeaders.GetList(this.Handle, nameOwnedHandle).ConvertToString();
    }

    nint GLib.BoxedRecord.GetHandle() => this.Handle.DangerousGetHandle();

    public bool Equals(Soup.MessageHeaders? other)
    {
        if (other is null) return false;
        if (ReferenceEquals(this, other)) return true;
        return this.Handle.Equals(other.Handle);
    }

    public override bool Equals(object? obj) => ReferenceEquals(this, obj) || Equals(obj as Soup.MessageHeaders);

    public override int GetHashCode() => this.Handle.GetHashCode();

    public void Dispose()
    {
        this.Handle.Dispose();
    }
}
