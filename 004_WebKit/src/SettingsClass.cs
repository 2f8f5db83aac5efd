/*
 * Wraps one owned handle and defines identity through it. Two instances are equal exactly when
 * their handles are equal, and the hash code comes from the same handle, so equal instances hash
 * alike.
 */
using System;

namespace WebKit;

[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public sealed class SettingsClass
{
    public WebKit.Internal.SettingsClassOwnedHandle Handle { get; }
    public SettingsClass(WebKit.Internal.SettingsClassOwnedHandle handle)
    {
        this.Handle = handle;
    }
    /// <summary>
    /// Chains to the handle constructor with the result of Create, so Handle is assigned on both
    /// construction paths.
    /// </summary>
    public SettingsClass() : this(WebKit.Internal.SettingsClassOwnedHandle.Create())
    {
    }
    public bool Equals(SettingsClass other)
    {
        // A null argument yields false before Handle is touched.
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;
        return Handle.Equals(other.Handle);
    }
    public override bool Equals(object obj)
    {
        if (ReferenceEquals(this, obj)) return true;
        return obj is SettingsClass other && Equals(other);
    }
    public override int GetHashCode()
    {
        return Handle.GetHashCode();
    }
}
