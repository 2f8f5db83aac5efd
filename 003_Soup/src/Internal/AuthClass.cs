/*
 * Declares an empty class excluded on OSX and Windows, with a naming-rule warning suppressed.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;


namespace Soup.Internal  {
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	[SuppressMessage("Microsoft.Style", "IDE1006:Naming rule violation", Justification="Stop complaining..")]
	public class AuthClass
	{
	}
}
