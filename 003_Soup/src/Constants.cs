namespace Soup;

/// <summary>
/// Every member is a const, and C# copies const values into the calling assembly at compile time.
/// Changing a value here does not reach already-built callers until they are recompiled.
/// </summary>
public class Constants
{
    /// <summary>
    /// a %SoupCookieJar cookie max-age property value expressed in seconds (one day)
    /// </summary>
    [global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
    [global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
    public const int COOKIE_MAX_AGE_ONE_DAY = 86400;
    /// <summary>
    /// a %SoupCookieJar cookie max-age property value expressed in seconds (one hour)
    /// </summary>
    [global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
    [global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
    public const int COOKIE_MAX_AGE_ONE_HOUR = 3600;
    /// <summary>
    /// a %SoupCookieJar cookie max-age property value expressed in seconds (one week)
    /// </summary>
    [global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
    [global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
    public const int COOKIE_MAX_AGE_ONE_WEEK = 604800;
    /// <summary>
    /// a %SoupCookieJar cookie max-age property value expressed in seconds (one year)
    /// </summary>
    [global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
    [global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
    public const int COOKIE_MAX_AGE_ONE_YEAR = 31536000;
    /// <summary>
    /// `multipart/form-data`
    /// </summary>
    [global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
    [global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
    public const string FORM_MIME_TYPE_MULTIPART = "multipart/form-data";
    /// <summary>
    /// `application/x-www-form-urlencoded`
    /// </summary>
    [global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
    [global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
    public const string FORM_MIME_TYPE_URLENCODED = "application/x-www-form-urlencoded";
    /// <summary>
    /// HSTS policy max-age value for signaling deletion of a HSTS host.
    /// </summary>
    [global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
    [global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
    public const int HSTS_POLICY_MAX_AGE_PAST = 0;
    /// <summary>
    /// Passed along as a raw integer, with no named flag values in this class.
    /// </summary>
    [global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
    [global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
    public const int HTTP_URI_FLAGS = 482;
    /// <summary>
    /// Major version of libsoup.
    /// </summary>
    [global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
    [global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
    public const int MAJOR_VERSION = 3;
    /// <summary>
    /// Micro version of libsoup.
    /// </summary>
    [global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
    [global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
    public const int MICRO_VERSION = 6;
    /// <summary>
    /// Minor version of libsoup.
    /// </summary>
    [global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
    [global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
    public const int MINOR_VERSION = 6;
    /// <summary>
    /// Minimum support version of libsoup.
    /// </summary>
    [global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
    [global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
    public const int VERSION_MIN_REQUIRED = 2;
}
