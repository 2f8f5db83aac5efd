using Soup.Internal;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;

namespace Soup
{
    /// <summary>
    /// <para>
    /// Opaque structure.
    /// </para>
    /// </summary>
    /// <remarks>
    /// <para>
    /// Opaque structure.
    /// </para>
    /// </remarks>
    [UnsupportedOSPlatform("OSX")]
    [UnsupportedOSPlatform("Windows")]
    [SuppressMessage("Microsoft.Style", "IDE1006:Naming rule violation", Justification = "Stop complaining..")]
    public sealed class WebsocketExtensionManagerClass
    {
        /// <summary>
        /// The wrapper keeps this handle for its whole life, and both equality and hashing are
        /// decided by it.
        /// </summary>
        public WebsocketExtensionManagerClassOwnedHandle Handle { get; }

        /// <summary>
        /// Constructor for wrapping existing unmanaged objects.
        /// </summary>
        /// <param name="handle">
        /// A <see cref="WebsocketExtensionManagerClassHandle"/>
        /// that contains the unmanaged object representation,
        /// that will be wrapped by the instance constructed.
        /// </param>
        public WebsocketExtensionManagerClass (WebsocketExtensionManagerClassOwnedHandle handle)
        {
            Handle = handle;
        }

        /// <summary>
        /// Allocates a fresh native block through the handle's Create, so the new instance shares
        /// its memory with no other wrapper.
        /// </summary>
        public WebsocketExtensionManagerClass () : this (WebsocketExtensionManagerClassOwnedHandle.Create ())
        {
        }

        public bool Equals (WebsocketExtensionManagerClass other)
        {
            if (other == null)
                return false;
            
            if (ReferenceEquals (this, other))
                return true;
            
            // Two wrappers are equal when their handles are equal, even if they are different
            // wrapper objects.
            return Handle.Equals (other.Handle);
        }
        
        public override bool Equals (object obj)
        {
            // This is a reference check, because this class does not overload the == operator.
            if (this == obj)
                return true;
            
            return Equals (obj as WebsocketExtensionManagerClass);
        }

        public override int GetHashCode ()
        {
            return Handle.GetHashCode ();
        }
    }
}
