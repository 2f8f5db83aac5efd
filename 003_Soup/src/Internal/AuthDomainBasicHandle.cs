/*
 * Typed handle for Basic auth domains, reusing AuthDomainHandle's pointer wrapping.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Soup.Internal {

    public class AuthDomainBasicHandle : AuthDomainHandle {

        public AuthDomainBasicHandle (IntPtr handle) : base (handle) { }
    }
}
