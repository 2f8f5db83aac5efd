/*
 * Typed handle for Digest auth objects, reusing AuthHandle's pointer wrapping.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Soup.Internal {

    public class AuthDigestHandle : AuthHandle {

        public AuthDigestHandle (IntPtr handle) : base (handle) { }
    }
}
