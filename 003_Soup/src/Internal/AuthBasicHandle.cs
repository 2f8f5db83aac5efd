/*
 * Typed handle for Basic auth objects, reusing AuthHandle's pointer wrapping.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Soup.Internal {

    public class AuthBasicHandle : AuthHandle {

        public AuthBasicHandle (IntPtr handle) : base (handle) { }
    }
}
