#nullable enable
using System;
using System.Runtime.Versioning;
using System.Diagnostics.CodeAnalysis;


namespace WebKit
{
    /// <summary>
    /// An opaque data structure representing an Intelligent Tracking Prevention (ITP) first party.
    /// ITP first parties are websites the user has directly interacted with as identified by ITP.
    /// A list belonging to a certain #WebKitITPThirdParty contains all #WebKitITPFirstParty's
    /// under which the #WebKitITPThirdParty has been user interacted recently.
    /// An ITP first party is removed from the list if the user has not interacted with it for at least 24h.
    /// </summary>
    [UnsupportedOSPlatform("OSX")]
    [UnsupportedOSPlatform("Windows")]
    public sealed class ITPFirstParty : GLib.BoxedRecord, GObject.GTypeProvider, GObject.InstanceFactory, System.IEquatable<ITPFirstParty>
   , System.IDisposable
    {
        /// <summary>
        /// Get the ITPFirstParty handle
        /// </summary>
        public WebKit.Internal.ITPFirstPartyOwnedHandle Handle {get;}
        
        /// <summary>
        /// Constructs a new boxed record
        /// </summary>
        /// <param name="handle">The specific handle to construct the boxed record with</param>
        public ITPFirstParty(WebKit.Internal.ITPFirstPartyOwnedHandle handle)
        {
            // The wrapper adopts this handle, and Dispose later disposes this same handle.
            Handle = handle;
            // This must follow the assignment because it acts on Handle.
            Handle.SetMemoryPressure();
        }
        static object GObject.InstanceFactory.Create(IntPtr handle, bool ownsHandle)
        {
            // Both branches produce the owned handle type. ownsHandle only decides whether the
            // pointer is adopted directly or passed through FromUnowned.
            return new ITPFirstParty(ownsHandle ? new WebKit.Internal.ITPFirstPartyOwnedHandle(handle) : WebKit.Internal.ITPFirstPartyOwnedHandle.FromUnowned(handle));
        }

        public static new GObject.Type GetGType() 
        {
            var __result = WebKit.Internal.ITPFirstParty.GetGType();
            return (GObject.Type) __result;
        }

        /// <summary>
        /// Get the domain of this ITP first party.
        /// </summary>
        /// <returns>The domain of this ITP first party.</returns>
        [Version("2.30")]
        public string GetDomain()
        {
            // The domain is converted as a non-nullable string.
            var __result = ((GLib.Internal.NonNullableUtf8StringHandle) WebKit.Internal.ITPFirstParty.GetDomain(Handle)).ConvertToString();
            return __result;
        }

        /// <summary>
        /// Get the last update time of this ITP first party.
        /// The last update time is the last time the user interacted with this ITP first party.
        /// </summary>
        /// <returns>The last update time of this ITP first party in UTC timezone.</returns>
        [Version("2.30")]
        public GLib.DateTime GetLastUpdateTime()
        {
            // OwnedCopy gives the returned DateTime its own handle, so it stays valid
            // independently of this record. The time is the user's last interaction, in UTC.
            var __result = new GLib.DateTime(WebKit.Internal.ITPFirstParty.GetLastUpdateTime(Handle).OwnedCopy());
            return __result;
        }

        /// <summary>
        /// Whether website data access is allowed for third parties under this ITP first party.
        /// </summary>
        /// <returns>True if website data access is allowed.</returns>
        [Version("2.30")]
        public bool GetWebsiteDataAccessAllowed()
        {
            // This describes data access by third parties embedded under this first party, not the
            // first party's own access.
            var __result = WebKit.Internal.ITPFirstParty.GetWebsiteDataAccessAllowed(Handle);
            return __result;
        }

        /// <summary>
        /// Increase the reference count of an #WebKitITPFirstParty.
        /// </summary>
        /// <returns>The given #WebKitITPFirstParty</returns>
        [Version("2.30")]
        public WebKit.ITPFirstParty Ref()
        {
            // A second wrapper is built over the native record after one more reference has been
            // taken. That wrapper has its own handle and is disposed separately.
            var __result = WebKit.Internal.ITPFirstParty.Ref(Handle);
            return new WebKit.ITPFirstParty(__result);
        }

        /// <summary>
        /// Decrease the reference count of an #WebKitITPFirstParty.
        /// </summary>
        [Version("2.30")]
        public void Unref()
        {
            // This drops one native reference through the handle without disposing the handle.
            WebKit.Internal.ITPFirstParty.Unref(Handle);
        }

        /// <summary>
        /// Gets the underlying raw handle.
        /// The raw handle represents an unsafe C pointer. 
        /// Use raw handles with caution.
        /// </summary>
        /// <returns>The raw handle</returns>
        IntPtr GLib.BoxedRecord.GetHandle()
        {
            return Handle.DangerousGetHandle();
        }

        /// <summary>
        /// Checks if <see cref="ITPFirstParty"/> instances are equal.
        /// </summary>
        /// <param name="other">The other instance to check equality with.</param>
        /// <returns>True if the other <see cref="ITPFirstParty"/> instance is equal to this instance.</returns>
        public bool Equals(ITPFirstParty other)
        {
            if (other is null)
                return false;
            if (object.ReferenceEquals(this, other))
                return true;
            // Equality is by handle only, never by domain or update time.
            return Handle.Equals(other.Handle);
        }
        
        /// <summary>
        /// Checks if an object is equal to this <see cref="ITPFirstParty"/> instance.
        /// </summary>
        /// <param name="obj">The other object</param>
        /// <returns>True if the given other object is equal to this instance.</returns>
        public override bool Equals(object? obj)
        {
            if (object.ReferenceEquals(this, obj))
                return true;
            return obj is ITPFirstParty x && Equals(x);
        }
        
        /// <summary>
        /// Returns the hash code for this <see cref="ITPFirstParty"/>
        /// </summary>
        /// <returns>The computed hash code.</returns>
        public override int GetHashCode()
        {
            return Handle.GetHashCode();
        }

        /// <summary>
        /// Releases all resources used by this <see cref="ITPFirstParty"/> instance.
        /// </summary>
        public void Dispose()
        {
            Handle.Dispose();
        }
    }
}
