#nullable enable
using System;
using System.Runtime.Versioning;
using System.Diagnostics.CodeAnalysis;


namespace WebKit
{
    /// <summary>
    /// This wraps the native class structure of InputMethodContext through an owned handle. It
    /// provides equality by handle but has no Dispose.
    /// </summary>
    [UnsupportedOSPlatform("OSX")]
    [UnsupportedOSPlatform("Windows")]
    public sealed class InputMethodContextClass
    {
        /// <summary>
        /// Get the InputMethodContextClass handle
        /// </summary>
        public WebKit.Internal.InputMethodContextClassOwnedHandle Handle {get;}
        
        /// <summary>
        /// Constructs a new instance
        /// </summary>
        /// <param name="handle">Constructs an instance with the given handle</param>
        public InputMethodContextClass(WebKit.Internal.InputMethodContextClassOwnedHandle handle)
        {
            // The handle is adopted as given. The parameterless constructor supplies one newly
            // allocated by Create.
            Handle = handle;
        }
        /// <summary>
        /// Constructs a new instance
        /// </summary>
        public InputMethodContextClass() : this(WebKit.Internal.InputMethodContextClassOwnedHandle.Create())
        {
        }
        /// <summary>
        /// Checks if InputMethodContextClass instances are equal.
        /// </summary>
        /// <param name="other">The other instance to check equality with.</param>
        /// <returns>True if the other InputMethodContextClass instance is equal to this instance.</returns>
        public bool Equals(InputMethodContextClass other)
        {
            if (other is null)
                return false;
            if (object.ReferenceEquals(this, other))
                return true;
            // Only the handle is compared, which keeps this consistent with GetHashCode below.
            return Handle.Equals(other.Handle);
        }
        
        /// <summary>
        /// Checks if an object is equal to this InputMethodContextClass instance.
        /// </summary>
        /// <param name="obj">The other object</param>
        /// <returns>True if the given other object is equal to this instance.</returns>
        public override bool Equals(object? obj)
        {
            if (object.ReferenceEquals(this, obj))
                return true;
            return obj is InputMethodContextClass x && Equals(x);
        }
        
        /// <summary>
        /// Returns the hash code for this InputMethodContextClass
        /// </summary>
        /// <returns>The computed hash code.</returns>
        public override int GetHashCode()
        {
            return Handle.GetHashCode();
        }
    }
}
