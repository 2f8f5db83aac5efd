/*
 * Wraps a native boxed cookie record. Managed code can build one from its parts or parse one from
 * header text, then read and change its fields, test it against a URI or host, and render it back
 * as header text. Each managed string argument becomes a UTF-8 handle that lives only for one
 * native call, and each native string result is converted back to a managed string. The wrapper
 * holds its handle for its whole life, and Dispose releases it.
 */
namespace Soup;

[System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public sealed class Cookie : GLib.BoxedRecord, GObject.GTypeProvider, GObject.InstanceFactory, System.IEquatable<Soup.Cookie>, System.IDisposable
{
    public Soup.Internal.CookieOwnedHandle Handle { get; }
    public Cookie(Soup.Internal.CookieOwnedHandle handle)
    {
        this.Handle = handle;
        // Every wrapper, whether it comes from New, Parse, Copy or the factory, passes through
        // here, so each one calls SetMemoryPressure on its handle.
        this.Handle.SetMemoryPressure();
    }

    /// <summary>
    /// When ownsHandle is false the pointer is wrapped through FromUnowned instead of being taken
    /// over directly. The handle type chosen here decides who releases the native record.
    /// </summary>
    static object GObject.InstanceFactory.Create(nint handle, bool ownsHandle) => new Soup.Cookie(ownsHandle ? new Soup.Internal.CookieOwnedHandle(handle) : Soup.Internal.CookieOwnedHandle.FromUnowned(handle));
    public static Soup.Cookie New(string name, string value, string domain, string path, int maxAge)
    {
        // Each using declaration keeps its UTF-8 string alive until New returns, which is after
        // the native call has read all four.
        using var nameOwnedHandle = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(name);
        using var valueOwnedHandle = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(value);
        using var domainOwnedHandle = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(domain);
        using var pathOwnedHandle = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(path);
        var retVal = Internal.Cookie.New(nameOwnedHandle, valueOwnedHandle, domainOwnedHandle, pathOwnedHandle, maxAge);
        return new Soup.Cookie(retVal);
    }

    /// <summary>
    ///   Gets the native type handle.
    /// </summary>
    public static GObject.Type GetGType() => (GObject.Type) Internal.Cookie.GetGType();

    public static Soup.Cookie? Parse(string header, GLib.Uri? origin)
    {
        using var headerOwnedHandle = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(header);
        // A null origin is passed as the null URI handle instead of failing.
        GLib.Internal.UriHandle originHandle = origin?.Handle ?? (GLib.Internal.UriHandle) GLib.Internal.UriUnownedHandle.NullHandle;
        var retVal = Internal.Cookie.Parse(headerOwnedHandle, originHandle);
        // An invalid handle from the native parser becomes null, which is why the return type is
        // nullable.
        var retVal_ = retVal.IsInvalid ? null : new Soup.Cookie(retVal);
        return retVal_;
    }

    public bool AppliesToUri(GLib.Uri uri)
    {
        var retVal = Internal.Cookie.AppliesToUri(this.Handle, uri.Handle);
        return retVal;
    }

    /// <summary>
    /// Copy wraps a new handle returned by the native copy, not this wrapper's own handle.
    /// </summary>
    public Soup.Cookie Copy()
    {
        var retVal = Internal.Cookie.Copy(this.Handle);
        var retVal_ = new Soup.Cookie(retVal);
        return retVal_;
    }

    public bool DomainMatches(string host)
    {
        using var hostOwnedHandle = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(host);
        var retVal = Internal.Cookie.DomainMatches(this.Handle, hostOwnedHandle);
        return retVal;
    }

    /// <summary>
    /// The two cookies are compared by the native side. Equals, by contrast, only compares the
    /// wrappers' handles.
    /// </summary>
    public bool Equal(Soup.Cookie cookie2)
    {
        var retVal = Internal.Cookie.Equal(this.Handle, cookie2.Handle);
        return retVal;
    }

    public void Free()
    {
        Internal.Cookie.Free(this.Handle);
    }

    public string GetDomain()
    {
        var retVal = Internal.Cookie.GetDomain(this.Handle);
        var retVal_ = retVal.ConvertToString();
        return retVal_;
    }

    public GLib.DateTime? GetExpires()
    {
        var retValUnownedHandle = Internal.Cookie.GetExpires(this.Handle);
        // The getter returns an unowned handle, so an owned copy is taken and the DateTime holds
        // its own reference instead of borrowing the cookie's. An invalid handle gives null.
        var retVal = !retValUnownedHandle.IsInvalid ?  new GLib.DateTime(retValUnownedHandle.OwnedCopy()! ): null;
        return retVal;
    }

    public bool GetHttpOnly()
    {
        var retVal = Internal.Cookie.GetHttpOnly(this.Handle);
        return retVal;
    }

    public string GetName()
    {
        var retVal = Internal.Cookie.GetName(this.Handle);
        var retVal_ = retVal.ConvertToString();
        return retVal_;
    }

    public string GetPath()
    {
        var retVal = Internal.Cookie.GetPath(this.Handle);
        var retVal_ = retVal.ConvertToString();
        return retVal_;
    }

    public Soup.SameSitePolicy GetSameSitePolicy()
    {
        var retVal = Internal.Cookie.GetSameSitePolicy(this.Handle);
        return retVal;
    }

    public bool GetSecure()
    {
        var retVal = Internal.Cookie.GetSecure(this.Handle);
        return retVal;
    }

    public string GetValue()
    {
        var retVal = Internal.Cookie.GetValue(this.Handle);
        var retVal_ = retVal.ConvertToString();
        return retVal_;
    }

    public void SetDomain(string domain)
    {
        using var domainOwnedHandle = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(domain);
        Internal.Cookie.SetDomain(this.Handle, domainOwnedHandle);
    }

    public void SetExpires(GLib.DateTime expires)
    {
        Internal.Cookie.SetExpires(this.Handle, expires.Handle);
    }

    public void SetHttpOnly(bool httpOnly)
    {
        Internal.Cookie.SetHttpOnly(this.Handle, httpOnly);
    }

    public void SetMaxAge(int maxAge)
    {
        Internal.Cookie.SetMaxAge(this.Handle, maxAge);
    }

    public void SetName(string name)
    {
        using var nameOwnedHandle = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(name);
        Internal.Cookie.SetName(this.Handle, nameOwnedHandle);
    }

    public void SetPath(string path)
    {
        using var pathOwnedHandle = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(path);
        Internal.Cookie.SetPath(this.Handle, pathOwnedHandle);
    }

    public void SetSameSitePolicy(Soup.SameSitePolicy policy)
    {
        Internal.Cookie.SetSameSitePolicy(this.Handle, policy);
    }

    public void SetSecure(bool secure)
    {
        Internal.Cookie.SetSecure(this.Handle, secure);
    }

    public void SetValue(string value)
    {
        using var valueOwnedHandle = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(value);
        Internal.Cookie.SetValue(this.Handle, valueOwnedHandle);
    }

    /// <summary>
    /// This produces the request Cookie header form. ToSetCookieHeader below produces the response
    /// Set-Cookie form, and both come from the same record.
    /// </summary>
    public string ToCookieHeader()
    {
        var retVal = Internal.Cookie.ToCookieHeader(this.Handle);
        var retVal_ = retVal.ConvertToString();
        return retVal_;
    }

    public string ToSetCookieHeader()
    {
        var retVal = Internal.Cookie.ToSetCookieHeader(this.Handle);
        var retVal_ = retVal.ConvertToString();
        return retVal_;
    }

    /// <summary>
    /// Exposes the raw pointer for the boxed-record interface. DangerousGetHandle does not add a
    /// reference.
    /// </summary>
    nint GLib.BoxedRecord.GetHandle() => this.Handle.DangerousGetHandle();

    /// <summary>
    /// Equality here is handle equality, not a comparison of cookie content.
    /// </summary>
    public bool Equals(Soup.Cookie? other)
    {
        if(other is null) return false;
        if(ReferenceEquals(this, other)) return true;
        return this.Handle.Equals(other.Handle);
    }

    public override bool Equals(object? obj)
    {
        if(ReferenceEquals(this, obj)) return true;
        if(obj is null) return false;
        return Equals(obj as Soup.Cookie);
    }

    /// <summary>
    /// The hash comes from the handle so it stays consistent with Equals.
    /// </summary>
    public override int GetHashCode()
    {
        return this.Handle.GetHashCode();
    }

    public void Dispose()
    {
        this.Handle.Dispose();
    }
}
