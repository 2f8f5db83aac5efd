/*
 * Empty placeholder for the context menu item class, excluded on macOS and Windows.
 */
using System.Runtime.Versioning;
#nullable enable
namespace WebKit.Internal {
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public class ContextMenuItemClass {
	}
}
