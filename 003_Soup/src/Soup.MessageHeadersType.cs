/*
 * Header list kinds accepted by MessageHeaders.New, numbered 0 to 2.
 */
namespace Soup;

[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public enum MessageHeadersType
{
    Request = 0,
    Response = 1,
    Multipart = 2
}
