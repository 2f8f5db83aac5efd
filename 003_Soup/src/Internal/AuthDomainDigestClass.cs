/*
 * Declares an empty class with no fields, methods or state of its own.
 */
namespace Soup.Internal
{
	[System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class AuthDomainDigestClass
	{
	}
}
