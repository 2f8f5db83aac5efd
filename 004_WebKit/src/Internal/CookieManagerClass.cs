/*
 * Empty placeholder for the cookie manager class, excluded on macOS and Windows.
 */
using System.Runtime.Versioning;
#nullable enable
namespace WebKit.Internal {
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public class CookieManagerClass {
	}
}
