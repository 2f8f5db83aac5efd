/*
 * Authentication scheme values with explicit numbers, marked unsupported on macOS and Windows.
 */
using System;
using System.Runtime.Versioning;

namespace WebKit;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public enum AuthenticationScheme
{
    Default = 1,
    HttpBasic = 2,
    HttpDigest = 3,
    HtmlForm = 4,
    Ntlm = 5,
    Negotiate = 6,
    ClientCertificateRequested = 7,
    ServerTrustEvaluationRequested = 8,
    ClientCertificatePinRequested = 9,
    /// <summary>
    /// Unknown sits at 100, well apart from the run 1 to 9.
    /// </summary>
    Unknown = 100,
}
