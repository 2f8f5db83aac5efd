/*
 * Adds no fields, so the layout is exactly the parent AuthDomainClassData.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Sequential)]
	public partial struct AuthDomainBasicClassData
	{
		public Soup.Internal.AuthDomainClassData ParentClass;
	}
}
