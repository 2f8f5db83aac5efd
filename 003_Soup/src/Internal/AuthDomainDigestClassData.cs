/*
 * Digest domain class structure whose only field is the shared AuthDomainClassData parent.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Sequential)]
	public partial struct AuthDomainDigestClassData
	{
		public Soup.Internal.AuthDomainClassData ParentClass;
	}
}
