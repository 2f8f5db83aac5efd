using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;


namespace Soup.Internal  {
	/// <summary>
	/// <para>
	/// The vtable for a <see cref="Soup.AuthDomain"/>.
	/// </para>
	/// </summary>
	/// <remarks>
	/// <para>
	/// The vtable for a <see cref="Soup.AuthDomain"/>.
	/// </para>
	/// </remarks>
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	[SuppressMessage("Microsoft.Style", "IDE1006:Naming rule violation", Justification="Stop complaining..")]
	public class AuthDomainClass
	{
	}
}
