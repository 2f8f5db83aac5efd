/*
 * Holds no state; the attributes make platform analyzers warn about use on macOS or Windows.
 */
using static WebKit.Internal.WebKitExterns;

namespace WebKit.Internal {
	[System.Runtime.Versioning.UnsupportedOSPlatform ("OSX")]
	[System.Runtime.Versioning.UnsupportedOSPlatform ("Windows")]
	public class WebViewBasePrivate {
		public WebViewBasePrivate ()
		{
		}
	}
}
