#nullable enable
using System;
using System.Runtime.Versioning;
using System.Diagnostics.CodeAnalysis;


namespace WebKit
{
    /// <summary>
    /// An opaque data structure representing an Intelligent Tracking Prevention (ITP) third party.
    /// ITP third parties are websites embedded into ITP first parties.
    /// </summary>
    [UnsupportedOSPlatform("OSX")]
    [UnsupportedOSPlatform("Windows")]
    public sealed class ITPThirdParty : GLib.BoxedRecord, GObject.GTypeProvider, GObject.InstanceFactory, System.IEquatable<ITPThirdParty>
   , System.IDisposable
    {
        /// <summary>
        /// Get the ITPThirdParty handle
        /// </summary>
        public WebKit.Internal.ITPThirdPartyOwnedHandle Handle {get;}
        
        /// <summary>
        /// Constructs a new boxed record
        /// </summary>
        /// <param name="handle">The specific handle to construct the boxed record with</param>
        public ITPThirdParty(WebKit.Internal.ITPThirdPartyOwnedHandle handle)
        {
            // The wrapper adopts this handle, and Dispose later disposes this same handle.
            Handle = handle;
            Handle.SetMemoryPressure();
        }
        /// <summary>
        /// Both branches produce the owned handle type. ownsHandle only decides whether the pointer
        /// is adopted directly or passed through FromUnowned.
        /// </summary>
        static object GObject.InstanceFactory.Create(IntPtr handle, bool ownsHandle)
        {
            return new ITPThirdParty(ownsHandle ? new WebKit.Internal.ITPThirdPartyOwnedHandle(handle) : WebKit.Internal.ITPThirdPartyOwnedHandle.FromUnowned(handle));
        }

        public static new GObject.Type GetGType() 
        {
            var __result = WebKit.Internal.ITPThirdParty.GetGType();
            return (GObject.Type) __result;
        }

        /// <summary>
        /// Get the domain of this ITP third party.
        /// </summary>
        /// <returns>The domain of this ITP third party.</returns>
        [Version("2.30")]
        public string GetDomain()
        {
            // The domain is converted as a non-nullable string.
            var __result = ((GLib.Internal.NonNullableUtf8StringHandle) WebKit.Internal.ITPThirdParty.GetDomain(Handle)).ConvertToString();
            return __result;
        }

        /// <summary>
        /// Get the list of ITP first parties under which the user has interacted with this ITP third party and the interaction is not yet expired.
        /// </summary>
        /// <returns>
        /// The list of recent ITP first party domains.
        /// The returned #GList is owned by the caller and should be freed with g_list_free()
        /// together with the #WebKitITPFirstParty's in the list that should be freed with
        /// webkit_itp_first_party_unref() when no longer needed.
        /// </returns>
        [Version("2.30")]
        public GLib.List GetFirstParties()
        {
            // Only first parties whose interaction has not expired are listed. An entry drops out
            // after 24 hours without interaction. Per the ownership note above, each element still
            // needs webkit_itp_first_party_unref once it is no longer used.
            var __result = new GLib.List(WebKit.Internal.ITPThirdParty.GetFirstParties(Handle).Copy());
            return __result;
        }

        /// <summary>
        /// Increase the reference count of an #WebKitITPThirdParty.
        /// </summary>
        /// <returns>The given #WebKitITPThirdParty</returns>
        [Version("2.30")]
        public WebKit.ITPThirdParty Ref()
        {
            // A second wrapper is built over the native record after one more reference has been
            // taken. That wrapper has its own handle and is disposed separately.
            var __result = WebKit.Internal.ITPThirdParty.Ref(Handle);
            return new WebKit.ITPThirdParty(__result);
        }

        /// <summary>
        /// Decrease the reference count of an #WebKitITPThirdParty.
        /// </summary>
        [Version("2.30")]
        public void Unref()
        {
            // This drops one native reference through the handle without disposing the handle.
            WebKit.Internal.ITPThirdParty.Unref(Handle);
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
        /// Checks if <see cref="ITPThirdParty"/> instances are equal.
        /// </summary>
        /// <param name="other">The other instance to check equality with.</param>
        /// <returns>True if the other <see cref="ITPThirdParty"/> instance is equal to this instance.</returns>
        public bool Equals(ITPThirdParty other)
        {
            if (other is null)
                return false;
            if (object.ReferenceEquals(this, other))
                return true;
            // Equality is by handle only, never by domain or first-party list.
            return Handle.Equals(other.Handle);
        }
        
        /// <summary>
        /// Checks if an object is equal to this <see cref="ITPThirdParty"/> instance.
        /// </summary>
        /// <param name="obj">The other object</param>
        /// <returns>True if the given other object is equal to this instance.</returns>
        public override bool Equals(object? obj)
        {
            if (object.ReferenceEquals(this, obj))
                return true;
            return obj is ITPThirdParty x && Equals(x);
        }
        
        /// <summary>
        /// Returns the hash code for this <see cref="ITPThirdParty"/>
        /// </summary>
        /// <returns>The computed hash code.</returns>
        public override int GetHashCode()
        {
            // This hashes the same handle that Equals compares, which keeps the two consistent.
            return Handle.GetHashCode();
        }

        /// <summary>
        /// Releases all resources used by this <see cref="ITPThirdParty"/> instance.
        /// </summary>
        public void Dispose()
        {
            Handle.Dispose();
        }
    }
}
