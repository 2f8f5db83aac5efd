#nullable enable
using System;
using System.Runtime.Versioning;
using System.Diagnostics.CodeAnalysis;


namespace WebKit
{
    /// <summary>
    /// This wraps the native private structure through an owned handle. There is no parameterless
    /// constructor, so an instance always comes from an existing handle.
    /// </summary>
    [UnsupportedOSPlatform("OSX")]
    [UnsupportedOSPlatform("Windows")]
    public sealed class InputMethodContextPrivate
    {
        /// <summary>
        /// Get the InputMethodContextPrivate handle
        /// </summary>
        public WebKit.Internal.InputMethodContextPrivateOwnedHandle Handle {get;}
        
        /// <summary>
        /// Constructs a new instance
        /// </summary>
        /// <param name="handle">Constructs an instance with the given handle</param>
        public InputMethodContextPrivate(WebKit.Internal.InputMethodContextPrivateOwnedHandle handle)
        {
            // The handle is adopted as given, and this class never allocates one itself.
            Handle = handle;
        }
        /// <summary>
        /// Checks if InputMethodContextPrivate instances are equal.
        /// </summary>
        /// <param name="other">The other instance to check equality with.</param>
        /// <returns>True if the other InputMethodContextPrivate instance is equal to this instance.</returns>
        public bool Equals(InputMethodContextPrivate other)
        {
            if (other is null)
                return false;
            if (object.ReferenceEquals(this, other))
                return true;
            // Only the handle is compared, which keeps this consistent with GetHashCode below.
            return Handle.Equals(other.Handle);
        }
        
        /// <summary>
        /// Checks if an object is equal to this InputMethodContextPrivate instance.
        /// </summary>
        /// <param name="obj">The other object</param>
        /// <returns>True if the given other object is equal to this instance.</returns>
        public override bool Equals(object? obj)
        {
            if (object.ReferenceEquals(this, obj))
                return true;
            return obj is InputMethodContextPrivate x && Equals(x);
        }
        
        /// <summary>
        /// Returns the hash code for this InputMethodContextPrivate
        /// </summary>
        /// <returns>The computed hash code.</returns>
        public override int GetHashCode()
        {
            return Handle.GetHashCode();
        }
    }
}
