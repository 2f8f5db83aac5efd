#nullable enable
using System;
using System.Runtime.Versioning;
using System.Diagnostics.CodeAnalysis;


namespace WebKit
{
    /// <summary>
    /// This wraps the native class structure of HitTestResult through an owned handle. It provides
    /// equality by handle but has no Dispose.
    /// </summary>
    [UnsupportedOSPlatform("OSX")]
    [UnsupportedOSPlatform("Windows")]
    public sealed class HitTestResultClass
    {
        /// <summary>
        /// Get the HitTestResultClass handle
        /// </summary>
        public WebKit.Internal.HitTestResultClassOwnedHandle Handle {get;}
        
        /// <summary>
        /// Constructs a new instance
        /// </summary>
        /// <param name="handle">Constructs an instance with the given handle</param>
        public HitTestResultClass(WebKit.Internal.HitTestResultClassOwnedHandle handle)
        {
            // The handle is adopted as given. The parameterless constructor supplies one newly
            // allocated by Create.
            Handle = handle;
        }
        /// <summary>
        /// Constructs a new instance
        /// </summary>
        public HitTestResultClass() : this(WebKit.Internal.HitTestResultClassOwnedHandle.Create())
        {
        }
        /// <summary>
        /// Checks if HitTestResultClass instances are equal.
        /// </summary>
        /// <param name="other">The other instance to check equality with.</param>
        /// <returns>True if the other HitTestResultClass instance is equal to this instance.</returns>
        public bool Equals(HitTestResultClass other)
        {
            if (other is null)
                return false;
            if (object.ReferenceEquals(this, other))
                return true;
            // Only the handle is compared, matching the handle-based hash below.
            return Handle.Equals(other.Handle);
        }
        
        /// <summary>
        /// Checks if an object is equal to this HitTestResultClass instance.
        /// </summary>
        /// <param name="obj">The other object</param>
        /// <returns>True if the given other object is equal to this instance.</returns>
        public override bool Equals(object? obj)
        {
            if (object.ReferenceEquals(this, obj))
                return true;
            return obj is HitTestResultClass x && Equals(x);
        }
        
        /// <summary>
        /// Returns the hash code for this HitTestResultClass
        /// </summary>
        /// <returns>The computed hash code.</returns>
        public override int GetHashCode()
        {
            return Handle.GetHashCode();
        }
    }
}
